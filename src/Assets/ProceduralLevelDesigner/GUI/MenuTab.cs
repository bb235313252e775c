/*
 * Represents one tab of a parts menu. It builds a panel of part buttons for its category, stacked
 * from top to bottom, and shows that panel only while the tab is selected. Selecting the tab, by a
 * click or by ForceSelect, brings it to the front and reports it to the owning BuildGUI;
 * ForceSelect can also scroll the panel to a named part. LoadContent must run with owner set
 * before any method that reads the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MenuTab : MonoBehaviour, IPointerClickHandler
{
	public string partCategory;

    public string color; 

	[HideInInspector]
	public BuildGUI owner;

	[HideInInspector]
	public GameObject buttonGroup;

    private List<CreatePartButton> menuButtons;

	private RectTransform panelRectTransform;

    private float menuContentHeight; //The height of the menucontent

	/// <summary>
	/// A fixed visible height that ForceSelect uses to limit how far the panel scrolls.
	/// </summary>
	private float menuContentScreenHeight = 542.7f; //The screen space for the menu

	private Transform mTransform;
	private bool isSelected;

	public int nrLoadedContent;

	public float menuButtonHeight;

    public float MenuContentHeight
    {
        get { return menuContentHeight; }
    }

	public Transform Transform
	{
		get { return mTransform; }
	}

	public bool Selected
	{
		get{ return isSelected; }
	}

	void Awake ()
	{
		mTransform = transform;
	}

	public void Select()
	{
		isSelected = true;
		buttonGroup.SetActive(true);
	}

	public void Deselect()
	{
		isSelected = false;
		buttonGroup.SetActive(false);
	}

    public void LoadContent(RectTransform parent)
    {
		buttonGroup = (GameObject)Instantiate(Resources.Load("GUI/ButtonPanel"));
		buttonGroup.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("GUI/PartsMenu/PartsMenuBG" + color);
		panelRectTransform = buttonGroup.GetComponent<RectTransform>();
		panelRectTransform.SetParent(parent, false);

        menuButtons = new List<CreatePartButton>();
		List<PartData> partDatabase = PartDatabase.Instance.GetPartsInCategory(partCategory, false);

		Vector3 contentOffest = Vector3.zero;
        CreatePartButton button = null;
		for (int i = 0; i < partDatabase.Count; i++)
        {
			// Skin content is shown only when this tab belongs to the train stall parts menu.
			bool showSkinContent = owner == GameController.TrainStallPartsMenu;
			button = CreatePartButton.CreateButton(color, partDatabase[i], partCategory, showSkinContent);

			button.rectTransform.SetParent(panelRectTransform, false);
			// Each button is moved down by the heights of the buttons before it. For example,
			// heights of 100 and 120 put the third button 220 below its prefab position.
			button.rectTransform.localPosition += contentOffest;
			button.owner = owner;
            menuButtons.Add(button);

			contentOffest.y -= button.rectTransform.sizeDelta.y;
		} 
        nrLoadedContent = partDatabase.Count;

		// Sizes the panel from its parent's top edge to the total height of all buttons.
		panelRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, Mathf.Abs(contentOffest.y));
        menuContentHeight = Mathf.Abs(contentOffest.y);
        
		if(button != null)
		{
			// Taken from the last button, and left unchanged when the category has no parts.
			menuButtonHeight = button.rectTransform.sizeDelta.y;
		}
        // The panel stays hidden until Select activates it.
        buttonGroup.SetActive(false);
	}

	public void ForceSelect(string itemToShow)
	{
		if(!isSelected) //we need to make sure the buttons all get created in the right position before we scroll them.
        {
			Select();
			mTransform.SetAsLastSibling();
			owner.OnSwitchedTab(this);
        }

		if(!string.IsNullOrEmpty(itemToShow))
        {
			// This is the farthest the panel can scroll. For example, content of 800 gives 800 -
			// 542.7 = 257.3, and content shorter than the view gives 0.
			float posOfBottomOfScroll = Mathf.Max(menuContentHeight - menuContentScreenHeight, 0);
			float itemPos = 0;
			for (int i = 0; i < menuButtons.Count; i++)
			{
				if(menuButtons [i].PartName == itemToShow)
				{
					break;
				}
				// Adds up the heights of the buttons above the match; if no name matches, the sum
				// is the full content height.
				itemPos += menuButtons [i].rectTransform.sizeDelta.y;
			}
			// Aims to place the item about 542.7 / 2.5 ≈ 217 below the top of the view.
			float scrollDesiredPos = itemPos - (menuContentScreenHeight / 2.5f);
			
			// For example, with content of 800 and an item at 400, the desired 182.9 is below
			// 257.3 and is used. An item at 700 falls through to the final branch, which scrolls
			// to 257.3.
			if(scrollDesiredPos < posOfBottomOfScroll && scrollDesiredPos < menuContentHeight)
			{
				panelRectTransform.anchoredPosition = new Vector2 (0, scrollDesiredPos);
			}
			else if(itemPos < posOfBottomOfScroll)
			{
				panelRectTransform.anchoredPosition =  new Vector2 (0, itemPos);
			} else {
				panelRectTransform.anchoredPosition =  new Vector2 (0, posOfBottomOfScroll);
			}
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks are ignored while input is disabled, while a tutorial runs, or when the tab is
		// already selected.
		if(owner.AllowInput && !Tutorial.TutorialInProgress && !isSelected)
		{
			Select ();
			mTransform.SetAsLastSibling ();
			owner.OnSwitchedTab(this);
		}
	}

	public CreatePartButton GetPartButton(string partName)
	{
		for(int i = 0; i < menuButtons.Count; i++)
		{
			if(menuButtons[i].PartName == partName)
			{
				return menuButtons[i];
			}
		}
		return null;
	}

    public List<PartDataUserMod> GetUserInventoryMods()
    {
		List<PartDataUserMod> userMods = new List<PartDataUserMod>();
		foreach(CreatePartButton menuButton in menuButtons)
		{
			// Buttons whose mod is null are left out of the list.
			PartDataUserMod partDataUserMod = menuButton.GetPartDataUserMod();
			if(partDataUserMod != null)
			{
				userMods.Add(partDataUserMod);
			}
		}

		return userMods;
    }
}

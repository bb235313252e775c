using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button in the parts menu: dragging it out creates its part.
/// </summary>
public class CreatePartButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[HideInInspector]
	public BuildGUI owner;

	public Image icon;
	public ItemCounter itemCounter;
	public GameObject lockedSign;

	private PartData partData;
	private string partCategory;
	private int used;
	private Part createdPart;

	public RectTransform rectTransform
	{
		get { return GetComponent<RectTransform>(); }
	}

	public string PartName
	{
		get { return partData.partPrefabName; }
	}

	public static CreatePartButton CreateButton(string color, PartData partData, string partCategory, bool showSkinContent)
	{
		GameObject buttonObject = (GameObject)Instantiate(Resources.Load("GUI/CreatePartButton"));
		buttonObject.name = partData.partPrefabName;
		CreatePartButton button = buttonObject.GetComponent<CreatePartButton>();
		button.partData = partData;
		button.partCategory = partCategory;
		button.icon.sprite = partData.menuIcon;
		button.OnEnable();
		GameEventManager.onDestroyedPartEvent += button.HandleDestroyedPartEvent;
		return button;
	}

	// A part given as a reward shows as soon as the menu does.
	void OnEnable()
	{
		if (partData != null)
		{
			lockedSign.SetActive(!IsAvailable);
			UpdateCounter();
		}
	}

	void OnDestroy()
	{
		GameEventManager.onDestroyedPartEvent -= HandleDestroyedPartEvent;
	}

	private bool IsAvailable
	{
		get { return PartDatabase.Instance.IgnoreItemAmountAndAvailability || partData.IsUnlockedByUser(); }
	}

	private bool IsLimited
	{
		get { return !partData.amountIsUnlimited && !PartDatabase.Instance.IgnoreItemAmountAndAvailability; }
	}

	// What the user and the level allow, less what was taken out of the menu since the world opened.
	private int AmountLeft
	{
		get { return partData.GetLevelModifiedAmount() - used; }
	}

	private void UpdateCounter()
	{
		itemCounter.SetCounter(IsLimited ? AmountLeft : 0);
	}

	/// <summary>
	/// A part of this button that leaves the world goes back into the menu.
	/// </summary>
	public void HandleDestroyedPartEvent(string partName)
	{
		if (partName == PartName || partName == PartName + "Flipped")
		{
			used--;
			UpdateCounter();
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!IsAvailable || (IsLimited && AmountLeft <= 0) || !GameController.InteractionLock.IsOpen)
		{
			return;
		}

		// Made where the finger was: the drag step that follows moves it under the finger.
		Vector3 position = Camera.main.ScreenToWorldPoint(eventData.position - eventData.delta);
		position.y = 0;
		createdPart = PartCreator.Create(PartName, partCategory, position);
		used++;
		UpdateCounter();
		Tutorial.OnPickedUpTrack(createdPart);
		createdPart.PartMover.PickUp(eventData, true);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (createdPart != null)
		{
			createdPart.PartMover.OnDrag(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (createdPart != null)
		{
			createdPart.PartMover.OnEndDrag(eventData);
			createdPart = null;
		}
	}

	/// <summary>
	/// The amount of a limited part that the user has left.
	/// </summary>
	public PartDataUserMod GetPartDataUserMod()
	{
		if (partData.amountIsUnlimited)
		{
			return null;
		}

		PartDataUserMod userMod = new PartDataUserMod();
		userMod.partPrefabName = PartName;
		userMod.partCategoryName = partCategory;
		userMod.amount = AmountLeft;
		userMod.isUnlocked = partData.IsUnlockedByUser();
		userMod.isNew = partData.IsNew();
		return userMod;
	}
}

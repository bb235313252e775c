using UnityEngine;

/// <summary>
/// A button in the parts menu: dragging it out creates its part.
/// </summary>
public class CreatePartButton : MonoBehaviour
{
	[HideInInspector]
	public BuildGUI owner;

	public RectTransform rectTransform
	{
		get { return GetComponent<RectTransform>(); }
	}

	public string PartName
	{
		get { throw new System.NotImplementedException("B4"); }
	}

	public static CreatePartButton CreateButton(string color, PartData partData, string partCategory, bool showSkinContent)
	{
		throw new System.NotImplementedException("B4");
	}

	public PartDataUserMod GetPartDataUserMod()
	{
		throw new System.NotImplementedException("B4");
	}
}

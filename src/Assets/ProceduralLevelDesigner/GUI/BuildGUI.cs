using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The parts menu at the side of the screen, with its tabs (MenuTab) of CreatePartButtons.
/// </summary>
public class BuildGUI : MonoBehaviour
{
	public bool AllowInput
	{
		get { throw new System.NotImplementedException("B4"); }
	}

	public void OnSwitchedTab(MenuTab tab)
	{
		throw new System.NotImplementedException("B4");
	}

	public static float GetMenuPixelWidth()
	{
		throw new System.NotImplementedException("B8");
	}

	public static float GetTrainMenuPixelWidth()
	{
		throw new System.NotImplementedException("P4");
	}

	public static bool PointerIsOverTouchShield(PointerEventData eventData)
	{
		throw new System.NotImplementedException("B5");
	}
}

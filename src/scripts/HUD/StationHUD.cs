using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The controls of the viewed station: the button that sends the train standing there on its way.
/// </summary>
public class StationHUD : HUD
{
	public Button goButton;

	VehicleDockingSpot vehicleDockingSpot;
	GameObject tutorialHand;

	void Awake()
	{
		goButton.onClick.AddListener(OnTrainGoButtonClick);
	}

	public void SetVehicleDockingSpot(VehicleDockingSpot spot)
	{
		vehicleDockingSpot = spot;
	}

	public void OnTrainGoButtonClick()
	{
		ShowTutorialHand(false);
		if (vehicleDockingSpot.DockedVehicle != null)
		{
			vehicleDockingSpot.DockedVehicle.PathingAI.DockingHelper.Go();
		}
	}

	/// <summary>
	/// The tutorial's hand points at the go button.
	/// </summary>
	public void ShowTutorialHand(bool show)
	{
		if (show && tutorialHand == null)
		{
			tutorialHand = (GameObject)Instantiate(Resources.Load("GUI/TutorialHand"), goButton.transform, false);
		}
		else if (!show && tutorialHand != null)
		{
			Destroy(tutorialHand);
			tutorialHand = null;
		}
	}
}

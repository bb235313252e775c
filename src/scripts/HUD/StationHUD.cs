using UnityEngine;

public class StationHUD : HUD
{
	VehicleDockingSpot vehicleDockingSpot;

	public void SetVehicleDockingSpot(VehicleDockingSpot spot)
	{
		vehicleDockingSpot = spot;
	}

	public void ShowTutorialHand(bool show)
	{
		throw new System.NotImplementedException("P13");
	}
}

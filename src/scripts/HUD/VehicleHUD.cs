using UnityEngine.UI;

/// <summary>
/// The controls of the viewed vehicle; a road vehicle takes the gas pedal, the gear (forward or reverse) and the
/// steering wheel from them.
/// </summary>
public class VehicleHUD : HUD
{
	public Toggle gasPedal;
	public Toggle reverseGear;
	public Slider steeringWheel;

	private LandVehicle landVehicle;

	public override void Activate(Part part)
	{
		base.Activate(part);
		landVehicle = part.GetComponent<LandVehicle>();
		if (landVehicle != null)
		{
			landVehicle.Activate();
		}
	}

	public override void Deactivate(Part part)
	{
		if (landVehicle != null)
		{
			landVehicle.Deactivate();
			landVehicle = null;
		}
		base.Deactivate(part);
	}

	void Update()
	{
		if (landVehicle != null)
		{
			landVehicle.SendInputToVehicle(reverseGear.isOn ? -1 : 1, gasPedal.isOn, steeringWheel.value);
		}
	}
}

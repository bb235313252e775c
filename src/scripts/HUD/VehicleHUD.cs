using UnityEngine.UI;

/// <summary>
/// The controls of the viewed vehicle; a road vehicle takes the gas pedal, the gear (forward or reverse) and the
/// steering wheel from them, a train the speed the player sets with the throttle.
/// </summary>
public class VehicleHUD : HUD
{
	public Toggle gasPedal;
	public Toggle reverseGear;
	public Slider steeringWheel;
	public Slider throttle;

	private LandVehicle landVehicle;
	private PathingAI train;
	private float lastThrottle;

	public override void Activate(Part part)
	{
		base.Activate(part);
		landVehicle = part.GetComponent<LandVehicle>();
		if (landVehicle != null)
		{
			landVehicle.Activate();
		}
		train = part.AI as PathingAI;
		if (train != null)
		{
			throttle.value = lastThrottle = train.RequestedSpeed;
		}
	}

	public override void Deactivate(Part part)
	{
		if (landVehicle != null)
		{
			landVehicle.Deactivate();
			landVehicle = null;
		}
		if (train != null)
		{
			train.Vehicle.SetPlayerInControl(false);
		}
		train = null;
		base.Deactivate(part);
	}

	void Update()
	{
		if (landVehicle != null)
		{
			landVehicle.SendInputToVehicle(reverseGear.isOn ? -1 : 1, gasPedal.isOn, steeringWheel.value);
		}
		// The throttle moved by the player puts the train under the player's control and sets its speed.
		if (train != null && throttle.value != lastThrottle)
		{
			lastThrottle = throttle.value;
			if (!train.IsPlayerControlling)
			{
				train.TakeManualControl();
				train.Vehicle.SetPlayerInControl(true);
			}
			train.RequestTargetSpeed(throttle.value);
		}
	}
}

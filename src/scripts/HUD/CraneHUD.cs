using UnityEngine.UI;

/// <summary>
/// The controls of the viewed crane: the rotation slider, the lift button, and for a train at the crane the
/// switch-wagon and go buttons.
/// </summary>
public class CraneHUD : HUD
{
	public Slider rotationSlider;
	public Button liftButton;
	public Button switchWagonButton;
	public Button goButton;

	private Crane crane;

	void Awake()
	{
		liftButton.onClick.AddListener(() => crane.OnLiftButtonClick());
		switchWagonButton.onClick.AddListener(() => crane.OnSwitchWagonButtonClick());
		goButton.onClick.AddListener(() => crane.OnTrainGoButtonClick());
	}

	public override void Activate(Part part)
	{
		crane = part.Crane;
		rotationSlider.value = 0;
		base.Activate(part);
	}

	public override void Deactivate(Part part)
	{
		crane.OnSliderDragEnd();
		base.Deactivate(part);
	}

	void Update()
	{
		crane.OnRotationValueChanged(rotationSlider.value);
	}
}

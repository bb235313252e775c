using UnityEngine;

/// <summary>
/// How the play camera views a part: third person around it, first person from its helper, and its event views.
/// </summary>
public class CameraView : PartComponent
{
	public bool thirdPersonAllowPanning;
	public bool firstPersonAllowPanning;
	public float firstPersonFieldOfView = 60f;
	public HUD hud;

	public HUD Hud
	{
		get { return hud; }
	}

	public Transform FirstPersonHelper
	{
		get { throw new System.NotImplementedException("P5"); }
	}

	public bool IsEnabled
	{
		get { throw new System.NotImplementedException("P5"); }
	}

	public bool IsThirdPersonMode
	{
		get { throw new System.NotImplementedException("P5"); }
	}

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCameraView(this);
	}

	public Vector3 GetThirdPersonCameraPosition(Vector3 viewDirection)
	{
		throw new System.NotImplementedException("P5");
	}

	public Vector3 GetFirstPersonCameraPosition()
	{
		throw new System.NotImplementedException("P5");
	}

	public Quaternion GetFirstPersonRotation()
	{
		throw new System.NotImplementedException("P5");
	}

	public bool HasEventView(EventCameraView eventView)
	{
		throw new System.NotImplementedException("P5");
	}

	public void StartEventView(string eventViewName)
	{
		throw new System.NotImplementedException("P3");
	}

	public void ActivateHUD()
	{
		throw new System.NotImplementedException("P5");
	}

	public void DeactivateHUD()
	{
		throw new System.NotImplementedException("P5");
	}

	public void InstantDeactivateHUD()
	{
		throw new System.NotImplementedException("P5");
	}
}

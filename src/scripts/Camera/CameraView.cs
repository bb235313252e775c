using UnityEngine;

/// <summary>
/// How the play camera views a part: third person around it, first person from its helper, and its event views.
/// The part's controls are a HUD under the scene's GUI, named by hudName.
/// </summary>
public class CameraView : PartComponent
{
	public bool thirdPersonAllowPanning;
	public bool firstPersonAllowPanning;
	public float firstPersonFieldOfView = 60f;
	public float thirdPersonDistance = 12f;
	public Transform firstPersonHelper;
	public EventCameraView[] eventViews;
	public string hudName;

	private HUD hud;

	public HUD Hud
	{
		get
		{
			if (hud == null && !string.IsNullOrEmpty(hudName))
			{
				Transform hudTransform = GeneralGUI.Transform.GetChildByName(hudName);
				hud = hudTransform == null ? null : hudTransform.GetComponent<HUD>();
			}
			return hud;
		}
	}

	public Transform FirstPersonHelper
	{
		get { return firstPersonHelper; }
	}

	public bool IsEnabled
	{
		get { return isActiveAndEnabled; }
	}

	/// <summary>
	/// Whether the play camera follows this part from behind.
	/// </summary>
	public bool IsThirdPersonMode
	{
		get { return CameraManager.PlayCameraMover.CurrentView == this && CameraManager.PlayCameraMover.CurrentCameraState == CameraState.Third; }
	}

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCameraView(this);
	}

	public Vector3 GetThirdPersonCameraPosition(Vector3 viewDirection)
	{
		return transform.position - viewDirection * thirdPersonDistance;
	}

	public Vector3 GetFirstPersonCameraPosition()
	{
		return firstPersonHelper.position;
	}

	public Quaternion GetFirstPersonRotation()
	{
		return transform.rotation;
	}

	public bool HasEventView(EventCameraView eventView)
	{
		return System.Array.IndexOf(eventViews, eventView) >= 0;
	}

	public void StartEventView(string eventViewName)
	{
		for (int i = 0; i < eventViews.Length; i++)
		{
			if (eventViews[i].name == eventViewName)
			{
				CameraManager.SetPlayCameraEventView(eventViews[i]);
				return;
			}
		}
	}

	public void ActivateHUD()
	{
		if (Hud != null && !Hud.IsVisible())
		{
			part.HUDComponent.AttachHUD(Hud);
		}
	}

	public void DeactivateHUD()
	{
		if (Hud != null && Hud.IsVisible())
		{
			part.HUDComponent.DetachHUD();
		}
	}

	public void InstantDeactivateHUD()
	{
		DeactivateHUD();
	}
}

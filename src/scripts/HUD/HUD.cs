using UnityEngine;

/// <summary>
/// A heads-up display shown while the camera views a part (a vehicle's, a station's, a crane's controls).
/// </summary>
public class HUD : MonoBehaviour
{
	public virtual void Activate(Part part)
	{
		SetVisable(true);
	}

	public virtual void Deactivate(Part part)
	{
		SetVisable(false);
	}

	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}

	public void SetVisable(bool visible)
	{
		gameObject.SetActive(visible);
	}
}

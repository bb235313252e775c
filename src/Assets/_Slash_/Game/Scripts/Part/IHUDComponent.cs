/// <summary>
/// A part component that shows a HUD while the camera views its part.
/// </summary>
public interface IHUDComponent
{
	void AttachHUD(HUD hud);
	void DetachHUD();
}

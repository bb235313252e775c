public class VehicleHUD : HUD
{
}

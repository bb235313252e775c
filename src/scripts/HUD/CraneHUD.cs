public class CraneHUD : HUD
{
}

/// <summary>
/// The sign shown on a picked up part that can't be dropped where it is: the InvalidPositionMarker.
/// </summary>
public static class ForbiddenActionVisualizer
{
	public static void Attach(Part part)
	{
		InvalidPositionMarker.AttachToPart(part);
	}

	public static void Detach()
	{
		InvalidPositionMarker.Detach();
	}

	public static void Show(bool show)
	{
		InvalidPositionMarker.Show(show);
	}
}

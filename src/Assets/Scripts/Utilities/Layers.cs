using UnityEngine;

/// <summary>
/// The layers the parts' prefabs are put on, and the masks the raycasts use.
/// </summary>
public static class Layers
{
	public static readonly int waterLayer = 4;
	public static readonly int buildModeLayer = 8;
	public static readonly int vehicleLayer = 9;
	public static readonly int cargoLayer = 10;
	public static readonly int characterLayer = 11;
	public static readonly int roofLayer = 12;

	public static readonly int buildModeMask = 1 << buildModeLayer;
	public static readonly int allVehiclesMask = 1 << vehicleLayer;
	public static readonly int cargoMask = 1 << cargoLayer;
	public static readonly int characterAndCargoMask = (1 << characterLayer) | (1 << cargoLayer);
	public static readonly int roofMask = 1 << roofLayer;
	public static readonly int vehicleCargoBuildModeMask = allVehiclesMask | cargoMask | buildModeMask;
}

/*
 * On Init, registers itself with its part as both station and HUD component. It tracks player
 * control, and AttachHUD takes the HUD as a StationHUD, gives it the part's docking spot and
 * activates it; DetachHUD deactivates and drops it.
 */
using UnityEngine;

public class Station : PartComponent, IHUDComponent {

    #region INIT
    public override void Init(Part initializer)
    {
        base.Init(initializer);
		part.MakeStation(this);
        part.MakeHUDComponent(this);
    }
    #endregion

    private bool _isPlayerControlling;
    public bool IsPlayerControlled { get{ return _isPlayerControlling; } }

    private StationHUD _attachedHUD;
    public StationHUD AttachedHUD { get { return _attachedHUD; } }

    public void SetPlayerInControl(bool isPlayerInControl)
    {
        _isPlayerControlling = isPlayerInControl;
    }
        
    public void AttachHUD(HUD hud)
    {
        _attachedHUD = hud as StationHUD;
        _attachedHUD.SetVehicleDockingSpot(part.VehicleDockingSpot);
        _attachedHUD.Activate(part);
    }

    public void DetachHUD()
    {
        _attachedHUD.Deactivate(part);
        _attachedHUD = null;
    }
}

/*
 * Marks a part as a location, registered with MissionManager from Init until destroyed, and checks
 * how close other parts are.
 */
using UnityEngine;

public class Location : PartComponent
{
    public override void Init(Part initializer)
    {
        base.Init(initializer);
        part.MakeLocation(this);
        MissionManager.RegisterLocation(part);
    }

    public bool IsNear(Part otherPart)
    {
        // This is compared with squared distance, so near means within about 3.16 units.
        float _isNearThreshold = 10f;

        if ((part.Transform.position - otherPart.Transform.position).sqrMagnitude <= _isNearThreshold)
            return true;

        return false;
    }

    public bool IsFarFrom(Part otherPart)
    {
        // Far means beyond about 8.94 units, so a part between the two thresholds is neither near
        // nor far.
        float _isFarThreshold = 80f;

        if ((part.Transform.position - otherPart.Transform.position).sqrMagnitude > _isFarThreshold)
            return true;

        return false;
    }

    private void OnDestroy()
    {
        MissionManager.UnRegisterLocation(part);
    }
}

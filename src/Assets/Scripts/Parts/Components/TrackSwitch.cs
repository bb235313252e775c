/*
 * Toggles a track junction between its straight and turned routes. Each switch reverses the
 * current path of every listed snap point and drives the switch and arrow animators to match. Init
 * caches the animator parameter hashes and registers the component with its part. AddStateData
 * saves the switched flag and ApplyStateData reads it back, so a loaded level replays the turn.
 */
using UnityEngine;




public class TrackSwitch : PartComponent {
    public Animator switchAnimator;
    public Animator arrowAnimator;
    private int _turnHash;
    private int _straightHash;
    private int _flippedHash;

    /// <summary>
    /// True while the turned route is active and false while straight; this flag is what the state
    /// data saves and restores.
    /// </summary>
    private bool isSwitched = false;
    private bool _hasSwitchAnimator;

    public SnapPoint[] snapPointsForSwitching;

    #region

    public override void Init(Part initializer) {
        base.Init(initializer);

        _turnHash = Animator.StringToHash("Turn");
        _straightHash = Animator.StringToHash("Straight");
        _flippedHash = Animator.StringToHash("Flipped");
        // Only the switch animator is optional. The arrow animator is used without a null check,
        // so it must be assigned.
        _hasSwitchAnimator = switchAnimator != null;
        part.MakeTrackSwitch(this);
    }

    #endregion

    #region data

    public override void AddStateData(PartStateData partStateData, LevelData levelData) {
        partStateData.isSwitched = isSwitched;
    }

    public override void ApplyStateData(PartStateData partStateData, LevelData levelData) {
        // A fresh switch starts straight, so only a saved switched state needs work: the snap
        // point paths are reversed once and the Turn trigger plays.
        if (partStateData.isSwitched) {
            isSwitched = true;
            SwitchAllSnapPoints();
            bool switchBoolBeforeSwitching = this.Part.IsFlipped; // flip is in Part method Init so we can check the flip state right now
            if (_hasSwitchAnimator) {
                switchAnimator.SetBool(_flippedHash, switchBoolBeforeSwitching);
                switchAnimator.SetTrigger(_turnHash);
            }
            arrowAnimator.SetBool(_flippedHash, switchBoolBeforeSwitching);
            arrowAnimator.SetTrigger(_turnHash);
        }
    }

    #endregion

    public void Switch() {
        // When interaction is blocked the call does nothing, and paths, flag and animation stay
        // unchanged.
        if (!part.IsInteractionBlocked) {
            SwitchAllSnapPoints();
            // Paths are reversed together with the flag so both stay in step, and repeated calls
            // alternate between the Turn and Straight triggers.
            isSwitched = !isSwitched;

            bool switchBoolBeforeSwitching = this.Part.IsFlipped;

            if (_hasSwitchAnimator) {
                switchAnimator.SetBool(_flippedHash, switchBoolBeforeSwitching);
            }
            arrowAnimator.SetBool(_flippedHash, switchBoolBeforeSwitching);

            if (isSwitched) {
                if (_hasSwitchAnimator) {
                    switchAnimator.SetTrigger(_turnHash);
                }
                arrowAnimator.SetTrigger(_turnHash);
            } else {
                if (_hasSwitchAnimator) {
                    switchAnimator.SetTrigger(_straightHash);
                }
                arrowAnimator.SetTrigger(_straightHash);
            }
        }
    }

    private void SwitchAllSnapPoints() {
        for(int i = 0; i < snapPointsForSwitching.Length; i++) {
            snapPointsForSwitching[i].SwitchCurrentPath();
        }
    }
}

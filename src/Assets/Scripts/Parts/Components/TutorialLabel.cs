/*
 * Carries a tutorial label through a part's saved state: saving copies it out, and loading copies
 * it back and registers the part with Tutorial under any non-empty label.
 */
using UnityEngine;




public class TutorialLabel : PartComponent {
    public string label = string.Empty;

    #region

    public override void Init(Part initializer) {
        base.Init(initializer);
    }

    #endregion

    #region data

    public override void AddStateData(PartStateData partStateData, LevelData levelData) {
        partStateData.tutorialLabel = label;
    }

    public override void ApplyStateData(PartStateData partStateData, LevelData levelData) {
        label = partStateData.tutorialLabel;

        if (!string.IsNullOrEmpty(label)) {
            Tutorial.RegisterTutorialPart(label, part);
        }
    }

    #endregion

    private void Start() {

    }
}

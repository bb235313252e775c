using UnityEngine;

public class PartComponent : MonoBehaviour
{
    protected Part part;

    //---- Getters ----
    public Part Part
    {
        get { return part; }
    }

    //---- Responsibilities ----

    /// <summary>
    /// Initialize the specified initializer.
    /// </summary>
    /// <param name="initializer">Initializer.</param>
    public virtual void Init(Part initializer)
    {
        part = initializer;
    }

    /// <summary>
    /// Adds the state data.
    /// </summary>
    /// <param name="partStateData">Part state data.</param>
    public virtual void AddStateData(PartStateData partStateData, LevelData levelData)
    {
        // DO NOTHING
    }

    /// <summary>
    /// Apply the state data.
    /// </summary>
    /// <param name="partStateData">Part state data.</param>
    public virtual void ApplyStateData(PartStateData partStateData, LevelData levelData)
    {
        // DO NOTHING
    }
}

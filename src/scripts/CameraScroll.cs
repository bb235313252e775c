using UnityEngine;

public class CameraScroll : MonoBehaviour
{
    public Transform objectToScroll;
    public bool isEnabled = true;
    public float multiplier = 10;

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Scales pos and shifts it by half the multiplier. With multiplier 10, (0.5,0.5) maps to (0,0)
    /// and (1,0) maps to (5,-5).
    /// </summary>
    public void ScrollInput(Vector2 pos)
    {
        var halfMultiplier = multiplier / 2;
        pos = pos * multiplier;
        pos.x -= halfMultiplier; //half of the size of the plane on x-axis
        pos.y -= halfMultiplier; //half of the size of the plane on y-axis

        objectToScroll.localPosition = new Vector3(pos.x, objectToScroll.localPosition.y, pos.y);
    }
}

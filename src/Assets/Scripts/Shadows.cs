/*
 * On start, shows or hides every assigned shadow object to match isEnabled; SetEnabled does the
 * same later and skips null entries.
 */
using UnityEngine;

public class Shadows : MonoBehaviour {

    public GameObject[] shadows;

    public bool isEnabled = true;

    #region Mono

    void Start () {

        SetEnabled(isEnabled);
    }

    #endregion

    public void SetEnabled(bool isEnabled)
    {
        if (shadows != null)
        {
            for (int i = 0; i < shadows.Length; i++)
            {
                if (shadows[i] != null)
                {
                    shadows[i].SetActive (isEnabled);
                }
            }
        }
    }
}

/*
 * Goes back to the level menu scene and autosaves when called.
 */
using UnityEngine;

public class HomeButton : MonoBehaviour {

	void Start () {
	
	}

    public void GoHome()
    {
        SceneLoader._instance.LoadScene("LevelMenu");
        SaveLoadManager.AutoSave(false);
    }
}

/*
 * Deletes the AUTOSAVE file through WonderIO when it exists and otherwise only logs.
 */
using UnityEngine;


public class DeleteLevel : MonoBehaviour {

    public void DeleteAutoSave()
    {
        if(WonderIO.FileExists("AUTOSAVE")){
            WonderIO.DeleteFile("AUTOSAVE");
        }
        else{
            Debug.Log ("AUTOSAVE file does not exist!");
        }
    }
}

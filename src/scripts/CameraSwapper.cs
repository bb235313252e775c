/*
 * Cycles which of the cameras renders: Start enables only the one matching currentCamera, and each
 * C key press hands rendering and its AudioListener to the next camera, wrapping to the first.
 */
using UnityEngine;

public class CameraSwapper : MonoBehaviour
{
    public Camera currentCamera;
    int cameraIndex;
    public Camera[] cameras;

    void Start()
    {
        Application.targetFrameRate = 60;

        for (int i = 0; i < cameras.Length; i++)
        {
            if (cameras[i] == currentCamera)
            {
                // If currentCamera is not in the array, the index stays 0 and every camera is
                // disabled.
                this.cameraIndex = i;
                cameras[i].enabled = true;
            }
            else
            {
                cameras[i].enabled = false;
            }
        }
    }

    public void SwapMainCamera()
    {
        this.currentCamera.enabled = false;
        this.currentCamera.GetComponent<AudioListener>().enabled = false;

        this.cameraIndex++;
        Debug.Log(this.cameraIndex);
        // With three cameras, index 2 becomes 3 here and wraps to 0.
        if (this.cameraIndex == this.cameras.Length)
        {
            this.cameraIndex = 0;
        }

        this.cameras[this.cameraIndex].enabled = true;

        this.currentCamera = this.cameras[this.cameraIndex];
        this.currentCamera.GetComponent<AudioListener>().enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            this.SwapMainCamera();
        }
    }
}

/*
 * Renders the scene through a separate, normally inactive camera into an off-screen texture, crops
 * it to a centred 4:3 area, scales it to 1024x768 and saves it as a PNG. The instance registered
 * in Awake backs every static call. TakeScreenShot does the work in a coroutine that waits for the
 * end of the frame, while TakeScreenShotImmediate renders the camera at once. Both turn fog off
 * during the capture and restore it afterwards, set isTakingScreenshot while the capture runs, and
 * raise the pre and post events around it.
 */
using UnityEngine;
using System.Collections;

public class WorldScreenshot : MonoBehaviour
{
    #region Members

    public GameObject screenshotCameraObj;

    private Camera screenshotCamera;

    private Transform _screenShotCameraTrans;
    public Transform ScreenShotCameraTransform { get{ return _screenShotCameraTrans; } }

    private static WorldScreenshot instance;
    public static WorldScreenshot Instance { get{ return instance; } }

    public bool isTakingScreenshot;

    [System.Serializable]
    public class PreTakingScreenShot : UnityEngine.Events.UnityEvent{}
    public static PreTakingScreenShot preTakingScreenshotEvent = new PreTakingScreenShot();

    [System.Serializable]
    public class PostTakingScreenShot : UnityEngine.Events.UnityEvent{}
    public static PostTakingScreenShot postTakingScreenshotEvent = new PostTakingScreenShot();

    #endregion

    /// <summary>
    /// Each Awake overwrites the static instance. The camera object starts inactive and is switched
    /// on only during a capture.
    /// </summary>
    void Awake()
    {
        instance = this;

        screenshotCamera = screenshotCameraObj.GetComponent<Camera>();

        screenshotCameraObj.SetActive(false);
        _screenShotCameraTrans = screenshotCameraObj.transform;
    }

    public static Camera GetScreenShotCamera()
    {
        return instance.screenshotCamera;
    }

    /// <summary>
    /// The coroutine runs on the instance, so the instance's own GameObject must be active for
    /// StartCoroutine to work.
    /// </summary>
    public static void TakeScreenShot(string filename)
    {
        instance.screenshotCameraObj.SetActive(true);
        instance.StartCoroutine(TakeScreenShotRoutine(filename));
    }

    static IEnumerator TakeScreenShotRoutine(string filename)
    {
        preTakingScreenshotEvent.Invoke ();

        instance.isTakingScreenshot = true;

        // The camera stays disabled while its target texture is set, then is enabled so it renders
        // into that texture this frame; the pixels are read only after WaitForEndOfFrame.
        instance.screenshotCamera.enabled = false;

        bool wasFogEnabledBeforeScreenshot = FogHandler.Instance.IsFogEnabled;
        FogHandler.Instance.SetFogEnabled(false);

        Rect screenRect = Get43RatioScreenRect();

        // Create render texture

        RenderTexture renderTexture;
        // The render texture covers the full screen; only the 4:3 rect is read from it.
        CreateRenderTexture(
            new Rect(0, 0, Screen.width, Screen.height), 
            out renderTexture);
        
		instance.screenshotCamera.targetTexture = renderTexture;
        Texture2D screenshot = new Texture2D((int)screenRect.width, (int)screenRect.height, TextureFormat.ARGB32, false);

        instance.screenshotCamera.enabled = true;

        yield return new WaitForEndOfFrame();

        RenderTexture.active = renderTexture;
        // ReadPixels copies from RenderTexture.active, so the render texture is made active first.
        screenshot.ReadPixels(screenRect, 0, 0);
        screenshot.Apply();

        // ScaleTexture destroys the unscaled texture when it resizes it, so the variable must take
        // the returned texture.
        screenshot = ScaleTexture(screenshot, 1024, 768);

        WonderIO.SaveImagePNG(screenshot, filename);

        RenderTexture.active = null;
        Destroy(renderTexture);
        Destroy(screenshot);
        screenshot = null;
        renderTexture = null;

        instance.screenshotCamera.enabled = false;
        instance.screenshotCameraObj.SetActive(false);

        FogHandler.Instance.SetFogEnabled(wasFogEnabledBeforeScreenshot);

        instance.isTakingScreenshot = false;
        postTakingScreenshotEvent.Invoke ();
    }

    public static void TakeScreenShotImmediate(string filename)
    {
        preTakingScreenshotEvent.Invoke ();

        instance.isTakingScreenshot = true;

        instance.screenshotCameraObj.SetActive(true);
        instance.screenshotCamera.enabled = false;

        bool wasFogEnabledBeforeScreenshot = FogHandler.Instance.IsFogEnabled;
        FogHandler.Instance.SetFogEnabled(false);

        Rect screenRect = Get43RatioScreenRect();

        // Create render texture

        RenderTexture renderTexture;
        CreateRenderTexture(
            new Rect(0, 0, Screen.width, Screen.height), 
            out renderTexture);
        
        Texture2D screenshot = new Texture2D((int)screenRect.width, (int)screenRect.height, TextureFormat.ARGB32, false);

        instance.screenshotCamera.targetTexture = renderTexture;

        instance.screenshotCamera.enabled = true;

        // Render draws synchronously, so the pixels can be read in the same call without waiting
        // for the end of the frame.
        instance.screenshotCamera.Render();

        RenderTexture.active = renderTexture;
        screenshot.ReadPixels(screenRect, 0, 0);
        screenshot.Apply();

        screenshot = ScaleTexture(screenshot, 1024, 768);

        WonderIO.SaveImagePNG(screenshot, filename);

        RenderTexture.active = null;

        instance.screenshotCamera.enabled = false;
        instance.screenshotCamera.targetTexture = null;
        Destroy(renderTexture);
        Destroy(screenshot);
        screenshot = null;
        renderTexture = null;

        instance.screenshotCameraObj.SetActive(false);

        FogHandler.Instance.SetFogEnabled(wasFogEnabledBeforeScreenshot);

        instance.isTakingScreenshot = false;
        postTakingScreenshotEvent.Invoke ();
    }

    public static void CreateRenderTexture(Rect screenRect, out RenderTexture renderTexture)
    {
        renderTexture = new RenderTexture(
            (int)screenRect.width, 
            (int)screenRect.height, 
            24, 
            RenderTextureFormat.ARGB32, 
            RenderTextureReadWrite.Default);
    }

    /// <summary>
    /// Example: 1920x1080 is wider than 4:3, so the width becomes (int)(1080*4/3)=1440 and xOffset
    /// is (1920-1440)/2=240. 1536x2048 is narrower, so the height becomes 1152 and yOffset is 448.
    /// An exact 4:3 screen returns the full rect.
    /// </summary>
    public static Rect Get43RatioScreenRect()
    {
        const float ratio = 4.0f / 3.0f;

        float currentRatio = (float)Screen.width / (float)Screen.height;

        int width = Screen.width;
        int height = Screen.height;
        int xOffset = 0;
        int yOffset = 0;

        if (!Mathf.Approximately(ratio, currentRatio) && currentRatio > ratio)
        {
            int newWidth = (int)((float)height * ratio);

            xOffset = (width - newWidth) / 2;

            width = newWidth;
        }
        else if (!Mathf.Approximately(ratio, currentRatio))
        {
            // narrower than 4:3: the height is cropped instead
            int newHeight = (int)((float)width / ratio);

            yOffset = (height - newHeight) / 2;

            height = newHeight;
        }

        return new Rect(xOffset, yOffset, width, height);
    }

    /// <summary>
    /// Samples the source bilinearly for each target pixel, splitting the flat index into column
    /// index % targetWidth and row index / targetWidth. The factors reduce to 1/targetWidth and
    /// 1/targetHeight, so the UVs run from 0 up to (size-1)/size. The source is destroyed when it
    /// is scaled; when the sizes already match, the same texture is returned.
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight) 
    {
        if (source.width != targetWidth || source.height != targetHeight)
        {
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
            Color[] resultPixels = result.GetPixels(0);

            float factorX = 1.0f / source.width * ((float)source.width / (float)targetWidth);
            float factorY = 1.0f / source.height * ((float)source.height / (float)targetHeight);

            for(int resultIndex = 0; resultIndex < resultPixels.Length; ++resultIndex)
            {
                resultPixels[resultIndex] = source.GetPixelBilinear(
                    factorX * ((float)resultIndex % (float)targetWidth), 
                    factorY * Mathf.Floor(resultIndex / targetWidth));
            }

            result.SetPixels(resultPixels, 0);
            result.Apply();

            Destroy(source);

            return result;
        }
        return source;   
    }

    
}

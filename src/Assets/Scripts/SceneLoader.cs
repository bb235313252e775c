/*
 * Loads scenes asynchronously behind a loading-bar overlay, through a static instance set by the
 * first Awake. LoadScene spawns the overlay, waits for its duration, then starts the scene load,
 * and a flag ignores new requests until that load finishes. On Android it keeps the screen awake
 * for BuildScene and restores the system sleep timeout for any other scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    private bool _isLoadingScene;

    #region Singeltons

    public static SceneLoader _instance;

    #endregion

    void Awake()
    {
        if (_instance == null)
            _instance = this;
    }

    public static void LoadSceneAsync(string sceneName)
    {
        _instance.LoadScene(sceneName);
    }

    public void LoadScene(string sceneName)
    {
        // Calls made while a load is in flight are dropped, not queued, until the coroutine clears
        // the flag.
        if (!_isLoadingScene)
        {        
            LoadingBarOverlay loadingBarOverlay = Instantiate(Resources.Load<LoadingBarOverlay>("GUI/LoadingBarOverlay"));
        
            float delay = loadingBarOverlay.duration;

            _isLoadingScene = true;

            Debug.Log("Load scene " + sceneName);
            StartCoroutine(LoadSceneRoutine(sceneName, delay));

            SetAndroidSleepTimeOutEnabled(!string.Equals(sceneName, "BuildScene"));
        }
    }

    IEnumerator LoadSceneRoutine(string sceneName, float delayLoading)
    {
        // A zero or negative overlay duration starts the load at once.
        if (delayLoading > 0.0f)
            yield return new WaitForSeconds(delayLoading);

        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);

        yield return async;

        _isLoadingScene = false;
    }

    /// <summary>
    /// Android specific setting: keeps the screen awake or restores the system sleep timeout
    /// </summary>
    /// <param name="isEnabled">True, when the screen can go to sleep, false otherwise.</param>
    void SetAndroidSleepTimeOutEnabled(bool isEnabled)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (isEnabled)
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            else
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

}

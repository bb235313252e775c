/*
 * Owns the play, build and train-stall cameras and keeps exactly one of them active for the
 * current game state. Awake adds a CameraMover to the play camera and fetches the
 * BuildModeCameraMover already on the build camera. Init then initializes both movers, activates
 * the camera for the starting state and subscribes to game-state switches. Each switch moves the
 * focus point between the play and build cameras, so the new camera looks at the same spot on the
 * grid. Static members pass calls through to the single instance.
 */
using System;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    static CameraManager instance = null;

    public Camera playCamera;
    public Camera buildCamera;
    public Camera trainStallCamera;
    private CameraType _currentCameraType;

    private GameObject _playCameraGameObject;
    private GameObject _buildCameraGameObject;
    private GameObject _trainStallCameraGameObject;

    private CameraMover _playCameraMover;
    private BuildModeCameraMover _buildCameraMover;

    [Range(0, 50)]
    public float zoomedInDistance = 17;

    [Range(0, 50)]
    public float vehicleZoomInDistance = 25;

	void Awake()
	{
		instance = this;

        _playCameraGameObject = playCamera.gameObject;
        // A new CameraMover is added at runtime; the build camera's mover must already be on its
        // object.
        _playCameraMover = _playCameraGameObject.AddComponent<CameraMover>();

        _buildCameraGameObject = buildCamera.gameObject;
        _buildCameraMover = _buildCameraGameObject.GetComponent<BuildModeCameraMover>();

        _trainStallCameraGameObject = trainStallCamera.gameObject;
    }
	
	public void Init ()
	{
        _buildCameraMover.Init();
        _playCameraMover.Init();
        
        CameraType cameraType = GetCameraTypeMatchingGameState(GameController.CurrentGameState);
        // Passing isSceneStart forces the switch, even though the default _currentCameraType may
        // already equal the requested type.
        SetMainCamera(cameraType, cameraType, true);

        GameEventManager.onSwitchedGameStateEvent += OnSwitchedGameStateEvent;
    }
    
    public void OnSwitchedGameStateEvent(GameState oldState, GameState newState)
    {
        if(newState != GameState.PlayMode)
        {
            // Leaving or skipping play mode resets the play camera's view so a special view does
            // not carry over.
            ResetPlayCameraView();
        }

        if (oldState == GameState.BuildMode && _buildCameraMover != null)
        {
            // Drops pinch fingers left over from build mode, so a return to build mode starts with
            // no stale entries.
            _buildCameraMover.ClearMidscreenPointerEvents();
        }

        SetMainCamera(GetCameraTypeMatchingGameState(newState), GetCameraTypeMatchingGameState(oldState));
    }

	/// <summary>
	/// Returns true only when it actually switched (or at scene start), and only then raises the
	/// switched-main-camera event with the new Camera.
	/// </summary>
	public bool SetMainCamera(CameraType cameraType, CameraType previousCameraType, bool isSceneStart = false)
	{
		if (_currentCameraType != cameraType || isSceneStart)
		{
            switch (cameraType)
            {    
                case CameraType.PlayModeCamera:

                    // A normal switch copies the build camera's focus point; at scene start during
                    // the tutorial, the tutorial's start point is used instead.
                    if (!isSceneStart)
                    {
                        _playCameraMover.AdjustCameraFocusPoint(_buildCameraMover.GetFocusPoint());
                    }
                    else if(Tutorial.TutorialInProgress)
                    {
                        _playCameraMover.AdjustCameraFocusPoint(Tutorial.GetPlayCameraStartPoint());
                    }

                    _playCameraMover.ActivateCamera();
                    _buildCameraGameObject.SetActive(false);
                    _trainStallCameraGameObject.SetActive(false);
                    break;

                case CameraType.BuildModeCamera:

                    // The focus point carries into build mode only from the play camera; arriving
                    // from the train stall keeps the build camera where it was.
                    if (!isSceneStart && previousCameraType == CameraType.PlayModeCamera)
                    {
                        _buildCameraMover.AdjustCameraFocusPoint(_playCameraMover.GetCurrentFocusPointOnGrid());
                    }

                    _buildCameraGameObject.SetActive(true);
                    _trainStallCameraGameObject.SetActive(false);
                    _playCameraMover.DeactivateCamera();
                    break;

                case CameraType.TrainStallCamera:

                    _trainStallCameraGameObject.SetActive(true);
                    _buildCameraGameObject.SetActive(false);
                    _playCameraMover.DeactivateCamera();
                    break;
            }

            _currentCameraType = cameraType;
            GameEventManager.ThrowSwitchedMainCameraEvent(GetCameraMatchingCameraType(cameraType));
            return true;
        }

        return false;
	}

    public static CameraType GetCameraTypeMatchingGameState(GameState gameState)
    {
        switch (gameState)
        {
            case GameState.BuildMode:
                return CameraType.BuildModeCamera;
            case GameState.PlayMode:
                return CameraType.PlayModeCamera;
            case GameState.TrainGarageMode:
                return CameraType.TrainStallCamera;
        }

        // Any other state falls back to the build camera type; GetCameraMatchingGameState returns
        // null for such states instead.
        return CameraType.BuildModeCamera;
    }

    public static Camera GetCameraMatchingGameState(GameState gameState)
	{
		switch (gameState)
		{
			case GameState.BuildMode:
				return instance.buildCamera;
			case GameState.PlayMode:
				return instance.playCamera;
            case GameState.TrainGarageMode:
                return instance.trainStallCamera;
        }

		return null;
	}

	public static Camera GetCameraMatchingCameraType(CameraType cameraType)
	{
        switch (cameraType)
        {
            case CameraType.BuildModeCamera:
                return instance.buildCamera;
            case CameraType.PlayModeCamera:
                return instance.playCamera;
            case CameraType.TrainStallCamera:
                return instance.trainStallCamera;
        }
        
        return null;
    }

    public static CameraView CurrentPlayCameraView()
    {
        return instance._playCameraMover.CurrentView;
    }

    public static void SetPlayCameraView(CameraView cameraView)
    {
        instance._playCameraMover.SetCameraView(cameraView, true);
    }
    
    public static bool SetPlayCameraEventView(EventCameraView eventCameraView)
    {
        return instance._playCameraMover.SetEventCameraView(eventCameraView);
    }
    
    public static void ResetPlayCameraView()
    {
        instance._playCameraMover.ResetCameraView();
    }

    public static GameObject GetPlayCameraObject()
    {
        return instance._playCameraGameObject;
    }

    public static CameraMover GetPlayCameraMover()
    {
        return instance._playCameraMover;
    }

    public static CameraMover PlayCameraMover => instance._playCameraMover;
    public static CameraManager Instance => instance;

    void OnDestroy()
    {
        // Unsubscribing stops the static event from calling back into a destroyed manager.
        GameEventManager.onSwitchedGameStateEvent -= OnSwitchedGameStateEvent;
        instance = null;
    }
}

// The host's scenes: builds each scene's root objects as Unity would load them from the scene file, wired with
// the fields the scripts read. A button's calls set up in the scene are its onClick listeners here; an
// animation event of an Animator controller is a listener on the Animator's parameter.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	public static void Build(string name)
	{
		// Only LevelMenu and BuildScene are built; any other name only logs a line and creates
		// nothing.
		switch (name)
		{
			case "LevelMenu":
				LevelMenu();
				break;
			case "BuildScene":
				BuildScene();
				break;
			default:
				Debug.Log("[host] scene " + name + " has no objects yet");
				break;
		}
	}

	//---- helpers ----

	public static GameObject Node(string name, Transform parent, Vector3 position = default(Vector3), bool rect = false)
	{
		GameObject go = new GameObject(name);
		// The RectTransform is added before parenting, so the object carries it from the start;
		// Host's Point tests for it to decide how a path becomes a screen point.
		if (rect) go.AddComponent<RectTransform>();
		// Parenting with worldPositionStays false keeps the local values, so the local position
		// set next is an offset from the parent; with no parent it is a world position.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go;
	}

	public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 50)
	{
		// Every UI object gets a RectTransform, and its size defaults to 100 by 50 unless the
		// caller passes one.
		GameObject go = Node(name, parent, new Vector3(x, y, 0), true);
		((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
		return go;
	}

	public static Button Button(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = UI(name, parent, x, y);
		go.AddComponent<Image>();
		Button button = go.AddComponent<Button>();
		// A null action leaves the button with no listener; some callers add one afterwards and
		// some wire none at all.
		if (onClick != null) button.onClick.AddListener(onClick);
		// The object is switched off only after its Image, Button and listener are on; callers
		// pass false for buttons that start hidden, such as the slots' trash buttons.
		go.SetActive(active);
		return button;
	}

	static AudioManager Audio()
	{
		// Each scene builds its own AudioManager root with Music and SFX children under it.
		GameObject go = Node("AudioManager", null);
		AudioManager audio = go.AddComponent<AudioManager>();
		// The mixer is loaded by name from Resources, and both snapshots below are looked up on
		// it, so it has to be assigned first.
		audio.masterMixer = Resources.Load<AudioMixer>("BC2_MasterMixer");
		audio.music = Node("Music", go.transform).AddComponent<AudioSource>();
		// Music loops; the SFX source keeps the default and does not loop.
		audio.music.loop = true;
		audio.sfx = Node("SFX", go.transform).AddComponent<AudioSource>();
		audio.musicSnapshot = audio.masterMixer.FindSnapshot("Music");
		audio.noMusicSnapshot = audio.masterMixer.FindSnapshot("NoMusic");
		return audio;
	}

	//---- "LevelMenu": the profiles, the profile editor and the saved worlds ----

	static void LevelMenu()
	{
		// Tagged MainCamera so Camera.main finds this camera; Host's Point uses Camera.main to
		// turn object positions into screen points. The camera's Animator is handed to the
		// TransitionController below.
		GameObject cameraObject = Node("Main Camera", null, new Vector3(0, 1.2f, -12.33f));
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		Animator cameraAnimator = cameraObject.AddComponent<Animator>();
		cameraObject.AddComponent<LevelMenuCamera>();

		Node("EventSystem", null).AddComponent<EventSystem>();
		Audio();
		Node("SceneLoader", null).AddComponent<SceneLoader>();

		// A camera canvas: one canvas unit is a hundredth of a world unit.
		GameObject canvas = UI("Canvas", null, 0, 0, Screen.width, Screen.height);
		canvas.AddComponent<Canvas>();
		// The 0.01 scale makes lossyScale.x differ from 1, so Host's Point presses this canvas's
		// objects at the screen's middle, not at their positions.
		canvas.transform.localScale = Vector3.one * 0.01f;
		Transform c = canvas.transform;

		// TransitionController sits on its own root and receives, as fields, the camera Animator
		// plus the logo, groups and dialogues built below.
		TransitionController transition = Node("TransitionController", null).AddComponent<TransitionController>();
		transition.cameraAnimator = cameraAnimator;
		transition.logo = UI("Logo", c, 0, 300);

		// Profile slots
		GameObject profiles = UI("Profiles", c);
		transition.profilesGroup = profiles;
		for (int i = 0; i < 4; i++)
		{
			// Four slots at x = -375 + 250 i give -375, -125, 125 and 375, so the 200-wide slots
			// lie symmetric around the canvas centre with 50 units between neighbours.
			GameObject slotObject = UI("Slot" + i, profiles.transform, -375 + 250 * i, 0, 200, 250);
			slotObject.AddComponent<Button>();
			ProfileSlot slot = slotObject.AddComponent<ProfileSlot>();
			slot.slotIndex = i;
			slot.activeProfile = UI("Active", slotObject.transform);
			// The Edit button lives under the Active child, so it shows and hides with it.
			Button("Edit", slot.activeProfile.transform, slot.EditProfile, 80, 110);
			// The Empty button has no listener of its own, and the Button on the slot object gets
			// none here either.
			slot.emptyProfile = Button("Empty", slotObject.transform, null).gameObject;
			// Both trash buttons share the spot (-80, 110) and start inactive.
			slot.trashButton = Button("Trash", slotObject.transform, slot.DeleteProfile, -80, 110, false);
			slot.deactivatedTrashButton = Button("TrashDisabled", slotObject.transform, null, -80, 110, false);
		}

		// Profile editor (it hides itself when it starts)
		GameObject editorObject = UI("ProfileEditor", c);
		transition.profileEditor = editorObject;
		ProfileEditor editor = editorObject.AddComponent<ProfileEditor>();
		// The portrait that Create returns is not kept; it is only parented under the editor.
		AvatarPortrait.Create(editorObject.transform);
		// Each arrow pair passes -1 or +1 to its step method on the same editor.
		Button("HeadPrev", editorObject.transform, () => editor.StepHeads(-1), -200, 100);
		Button("HeadNext", editorObject.transform, () => editor.StepHeads(1), 200, 100);
		Button("FacePrev", editorObject.transform, () => editor.StepFaces(-1), -200, 0);
		Button("FaceNext", editorObject.transform, () => editor.StepFaces(1), 200, 0);
		Button("BodyPrev", editorObject.transform, () => editor.StepBodies(-1), -200, -100);
		Button("BodyNext", editorObject.transform, () => editor.StepBodies(1), 200, -100);
		Button("Name", editorObject.transform, editor.TypeUserName, 0, -150);
		// Done also carries GoBackFromProfileMenu on its object, and its click goes to the
		// TransitionController, not to the editor.
		editor.doneButton = Button("Done", editorObject.transform, transition.OnProfileEditorDone, 300, -250);
		editor.doneButton.gameObject.AddComponent<GoBackFromProfileMenu>();
		// The disabled trash button shares the spot (-300, -250) with the Trash button; its
		// listener is a static method, so it does not depend on this transition instance.
		editor.disabledTrashButton = Button("TrashDisabled", editorObject.transform, TransitionController.OpenDialogActivateDeleteButtonLevels, -300, -250);

		// Delete profile dialogue: the script stays enabled, its panel opens and closes
		GameObject deleteProfileObject = UI("DeleteProfileDialogue", c);
		// The script sits on the outer object and the panel on a child, so hiding the panel leaves
		// the script's object active.
		DeleteProfileDialogue deleteProfile = deleteProfileObject.AddComponent<DeleteProfileDialogue>();
		GameObject deleteProfilePanel = UI("Panel", deleteProfileObject.transform);
		deleteProfile.mGameObject = deleteProfilePanel;
		deleteProfile.avatarPortrait = AvatarPortrait.Create(deleteProfilePanel.transform);
		// Delete goes to the script, while Cancel only hides the panel.
		Button("Delete", deleteProfilePanel.transform, deleteProfile.DeleteProfile, -100, -200);
		Button("Cancel", deleteProfilePanel.transform, () => deleteProfilePanel.SetActive(false), 100, -200);
		deleteProfilePanel.SetActive(false);
		// The editor's Trash button is built here rather than with the other editor buttons
		// because its listener needs the panel variable, which has to be declared first.
		editor.trashButton = Button("Trash", editorObject.transform, () => deleteProfilePanel.SetActive(true), -300, -250);

		// Level select: the selected profile, the worlds, the way back to the profiles
		GameObject levelSelect = UI("LevelSelect", c);
		// The overlay Animator is also the TransitionController's, so SavesGuiVisible changes
		// reach the listener below no matter who sets them.
		Animator overlayAnimator = levelSelect.AddComponent<Animator>();
		transition.overlayGUIAnimator = overlayAnimator;
		GoBackFromLevelSelect goBack = levelSelect.AddComponent<GoBackFromLevelSelect>();
		// Only SavesGuiVisible matters here: true adds GoBackFromLevelSelect's listener and false
		// removes it. The value is cast to bool, so this parameter must carry a bool.
		overlayAnimator.ParameterChanged += (parameter, value) =>
		{
			if (parameter == "SavesGuiVisible")
			{
				if ((bool)value) goBack.AddListener(); else goBack.RemoveListener();
			}
		};
		GameObject selectedUser = UI("SelectedUser", levelSelect.transform, -400, 250);
		// The portrait that Create returns becomes the selected user and is marked as an edit
		// button.
		transition.selectedUser = AvatarPortrait.Create(selectedUser.transform);
		transition.selectedUser.isEditButton = true;
		Button("Edit", selectedUser.transform, transition.StartProfileEditorFromLevelSelect, 80, 80);
		// The way back runs in order. First the SavesGuiVisible change removes the level select's
		// back-button listener. Then the camera pans and the level select ends. Last, a
		// ResetProfile object is made and destroyed after half a second.
		Button("ProfileMenuButton", levelSelect.transform, () =>
		{
			overlayAnimator.SetBool("SavesGuiVisible", false);
			LevelMenuCamera.PanToProfilesView();
			transition.EndLevelSelect();
			GameObject reset = new GameObject("ResetProfile");
			reset.AddComponent<ResetCurrentProfileOnBackButtonPress>();
			Object.Destroy(reset, 0.5f);
		}, -450, 330);
		GameObject levels = UI("Levels", levelSelect.transform, 0, -50, 250, 300);
		// The scroll buttons are siblings of Levels under LevelSelect, yet they call Levels'
		// SavedLevelsMenu.
		SavedLevelsMenu savedLevels = levels.AddComponent<SavedLevelsMenu>();
		savedLevels.scrollLeftButton = Button("ScrollLeft", levelSelect.transform, savedLevels.ScrollLeft, -400, -50);
		savedLevels.scrollRightButton = Button("ScrollRight", levelSelect.transform, savedLevels.ScrollRight, 400, -50);

		// Dialogues of the worlds
		GameObject deleteWorldObject = UI("DeleteWorldDialogue", c);
		// Unlike the profile dialogue, the whole world dialogue object starts inactive, script
		// included.
		DeleteWorldDialogue deleteWorld = deleteWorldObject.AddComponent<DeleteWorldDialogue>();
		deleteWorld.worldIcon = UI("WorldIcon", deleteWorldObject.transform).AddComponent<RawImage>();
		Button("Delete", deleteWorldObject.transform, deleteWorld.DestroyWorld, -100, -200);
		Button("Cancel", deleteWorldObject.transform, deleteWorld.Close, 100, -200);
		deleteWorldObject.SetActive(false);
		transition.deleteWorldDialogue = deleteWorld;

		GameObject activateDelete = UI("ActivateDeleteButtonsDialog", c);
		// Close hides its own dialogue object, which the lambda captures.
		Button("Close", activateDelete.transform, () => activateDelete.SetActive(false));
		activateDelete.SetActive(false);
		transition.dialogActivateDeleteButtonLevels = activateDelete;

		// Settings: the parents' switch for the delete buttons
		GameObject settings = UI("Settings", c, 450, 330);
		Settings settingsScript = settings.AddComponent<Settings>();
		Button("SettingsButton", settings.transform, settingsScript.PressedSettingsButton);
		Toggle deleteToggle = UI("DeleteButtonsToggle", settings.transform, 0, -60).AddComponent<Toggle>();
		// isOn is set before the listener is added, so reading the stored state does not call
		// SetDeleteButtonsEnabled while the scene is built.
		deleteToggle.isOn = IxrinixSettingsWindow.AreDeleteButtonsEnabled();
		deleteToggle.onValueChanged.AddListener(IxrinixSettingsWindow.SetDeleteButtonsEnabled);

		// The parents' links: the home page in the in-app browser, the social page, rating the game in its store
		Button("HomePage", settings.transform, settings.AddComponent<BrowserOpener>().OnButtonClicked, 0, -120);
		Button("SocialPage", settings.transform, settings.AddComponent<WebViewTest>().OpenWebView, 0, -180);
		Button("RateUs", settings.transform, () => Application.OpenURL(AppSettings.GetRateUsUrl()), 0, -240);
		// Host's js command finds the InAppBrowserBridge with FindObjectOfType, so this is the
		// object it reaches.
		GameObject browser = Node("InAppBrowser", null);
		browser.AddComponent<InAppBrowserBridge>();
		browser.AddComponent<InAppBrowserCommuncation>();

		// The cross-promo button: shown only when the promo server answers (it can't be reached here)
		GameObject promo = UI("CrossPromo", c, -450, -330);
		CrossPromo crossPromo = promo.AddComponent<CrossPromo>();
		// The Image that Button() put on the promo button becomes buttonGraphics, and an Animator
		// goes on the same object.
		crossPromo.buttonObject = Button("PromoButton", promo.transform, crossPromo.GoToMoreAppsPage).gameObject;
		crossPromo.buttonObject.AddComponent<Animator>();
		crossPromo.buttonGraphics = crossPromo.buttonObject.GetComponent<Image>();
	}

	//---- "BuildScene": a world in build mode, play mode and the train garage ----

	static Camera SceneCamera(string name, Vector3 position, Vector3 euler, bool orthographic, float size)
	{
		// Each camera built here is tagged MainCamera, so all three are candidates for
		// Camera.main, which Host's Point uses.
		GameObject go = Node(name, null, position);
		go.transform.eulerAngles = euler;
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = orthographic;
		camera.orthographicSize = size;
		return camera;
	}

	static void MenuTab(BuildGUI menu, string category, int index)
	{
		// Tabs sit on the menu's top row at x = -60 + 60 index: indexes 0 to 4 give -60, 0, 60,
		// 120 and 180, each 60 wide, so neighbours touch. The category text names both the object
		// and the tab's part category.
		MenuTab tab = UI(category, menu.transform, -60 + index * 60, 330, 60, 40).AddComponent<MenuTab>();
		tab.gameObject.AddComponent<Image>();
		tab.partCategory = category;
	}

	static void BuildScene()
	{
		// The build camera first: it is the main camera while the scene starts.
		Camera buildCamera = SceneCamera("BuildCamera", new Vector3(0, 100, 0), new Vector3(90, 0, 0), true, 10);
		// The mover and the PhysicsRaycaster both sit on the build camera.
		buildCamera.gameObject.AddComponent<BuildModeCameraMover>();
		buildCamera.gameObject.AddComponent<PhysicsRaycaster>();
		// Under the ground, what no part covers: a touch there reaches the build camera (pan and pinch).
		GameObject touchArea = Node("TouchArea", buildCamera.transform, new Vector3(0, 0, 101));
		touchArea.layer = 2;
		// The collider is a child of the camera at local z 101. With the camera at height 100
		// looking straight down, that puts it at world height -1, as a 1000 by 1000 plate that
		// follows the camera as it pans.
		touchArea.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 0.1f);
		// The play camera at (0, 25, -25), pitched down 45 degrees, looks straight at the origin;
		// the screenshot camera below does the same from (0, 30, -30).
		Camera playCamera = SceneCamera("PlayCamera", new Vector3(0, 25, -25), new Vector3(45, 0, 0), false, 5);
		playCamera.gameObject.AddComponent<PlayModeRaycaster>();
		// The train stall camera looks down from height 1100, which is 100 above the TrainGarage
		// at height 1000.
		Camera trainStallCamera = SceneCamera("TrainStallCamera", new Vector3(0, 1100, 0), new Vector3(90, 0, 0), true, 5);

		GameObject managers = Node("Managers", null);
		CameraManager cameraManager = managers.AddComponent<CameraManager>();
		cameraManager.playCamera = playCamera;
		cameraManager.buildCamera = buildCamera;
		cameraManager.trainStallCamera = trainStallCamera;

		Node("EventSystem", null).AddComponent<EventSystem>();
		Audio();
		// DefaultAudio's five clips load from Resources paths under Sound/SFX/Parts.
		DefaultAudio defaultAudio = Node("DefaultAudio", null).AddComponent<DefaultAudio>();
		defaultAudio.createPartAudio = Resources.Load<AudioClip>("Sound/SFX/Parts/Create");
		defaultAudio.destroyPartAudio = Resources.Load<AudioClip>("Sound/SFX/Parts/Destroy");
		defaultAudio.pickupPartAudio = Resources.Load<AudioClip>("Sound/SFX/Parts/Pickup");
		defaultAudio.dropPartAudio = Resources.Load<AudioClip>("Sound/SFX/Parts/Drop");
		defaultAudio.trainGarageDropAudio = Resources.Load<AudioClip>("Sound/SFX/Parts/TrainGarageDrop");
		Node("SceneLoader", null).AddComponent<SceneLoader>();
		Node("SnapPointManager", null).AddComponent<SnapPointManager>();
		Node("WaterSnapPointManager", null).AddComponent<WaterSnapPointManager>();
		Node("InvalidPositionMarker", null).AddComponent<InvalidPositionMarker>();
		// Water graphics by the sides a tile joins (left, bottom, right, top); corners use the same graphics.
		WaterGraphicsMapper waterGraphics = Node("WaterGraphicsMapper", null).AddComponent<WaterGraphicsMapper>();
		// All 256 byte values get an entry. Keys and prefabNames are parallel lists, so entry n
		// names the graphics for key n.
		for (int key = 0; key < 256; key++)
		{
			bool[] joins = WaterTileCondition.ConvertByteToBoolArray((byte)key);
			waterGraphics.keys.Add((byte)key);
			// Only flags 1, 3, 5 and 7 shape the name: with joins[1] and joins[7] set it is
			// WaterLT, and with none of them it is plain Water. The 256 keys therefore share at
			// most 16 names.
			waterGraphics.prefabNames.Add("Water" + (joins[1] ? "L" : "") + (joins[3] ? "B" : "") + (joins[5] ? "R" : "") + (joins[7] ? "T" : ""));
		}
		Node("FogHandler", null).AddComponent<FogHandler>();
		GameObject listener = Node("AudioListener", null);
		// The AudioListener sits on the same object as the reference that holds it.
		listener.AddComponent<AudioListenerReference>().audioListener = listener.AddComponent<AudioListener>();
		GameObject light = Node("DirectionalLight", null);
		light.transform.eulerAngles = new Vector3(50, -30, 0);
		DirectionalLightLogic lightLogic = light.AddComponent<DirectionalLightLogic>();
		// The garage light direction is a child of the light, and its world rotation is set to
		// point straight down after parenting.
		lightLogic.trainGarageLightDirection = Node("TrainGarageLightDirection", light.transform).transform;
		lightLogic.trainGarageLightDirection.eulerAngles = new Vector3(90, 0, 0);

		// The world: its ground and the groups the parts live in
		GameObject world = Node("World", null);
		WorldGrid grid = world.AddComponent<WorldGrid>();
		// The grid sizes are assigned before CreateGroundTiles runs on the grid, and the tiles go
		// under a Ground child of World.
		grid.groundTileSize = 10;
		grid.gridSize = 1;
		grid.worldSize = 40;
		grid.CreateGroundTiles(Resources.Load<GameObject>("Ground/GroundTile"), Node("Ground", world.transform).transform);
		// GameController shares the Managers object with CameraManager; its parts and vehicles
		// groups are children of World.
		GameController controller = managers.AddComponent<GameController>();
		controller.partsGroup = Node("Parts", world.transform).transform;
		controller.vehiclesGroup = Node("Vehicles", world.transform).transform;

		// WorldScreenshot sits on the parent object and receives the camera child as a field.
		GameObject screenshotCamera = Node("ScreenshotCamera", Node("WorldScreenshot", null).transform, new Vector3(0, 30, -30));
		screenshotCamera.transform.eulerAngles = new Vector3(45, 0, 0);
		screenshotCamera.AddComponent<Camera>();
		screenshotCamera.transform.parent.gameObject.AddComponent<WorldScreenshot>().screenshotCameraObj = screenshotCamera;

		managers.AddComponent<TrainSetManager>();
		managers.AddComponent<MissionManager>();
		managers.AddComponent<JoyManager>();
		managers.AddComponent<SaveLoadManager>();

		// The GUI
		// A screen-space canvas: its objects stand at their screen points.
		GameObject canvas = UI("GUI", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
		// This canvas is unscaled and centred on the screen, so a child stands at the centre plus
		// its offset. On a 1280 by 720 screen, GameModeToggle at (450, 330) stands at (1090, 690),
		// where Host's Point presses it.
		GeneralGUI general = canvas.AddComponent<GeneralGUI>();
		general.canvas = canvas.AddComponent<Canvas>();
		Transform c = canvas.transform;
		general.gameModeToggle = UI("GameModeToggle", c, 450, 330).AddComponent<Toggle>();
		// The toggle's value goes straight to GameController.OnToggledGameMode.
		general.gameModeToggle.onValueChanged.AddListener(controller.OnToggledGameMode);
		Button home = Button("HomeButton", c, null, -450, 330);
		// The HomeButton script is added to the button's own object, and its GoHome becomes the
		// listener.
		home.onClick.AddListener(home.gameObject.AddComponent<HomeButton>().GoHome);
		// Both parts menus are 200 wide at the same place. BuildGUI reads that width for the touch
		// shield, so a pointer within 200 of the right edge counts as over the menu.
		controller.buildModePartsMenu = UI("BuildModePartsMenu", c, 412, 0, 200, Screen.height).AddComponent<BuildGUI>();
		controller.trainStallPartsMenu = UI("TrainStallPartsMenu", c, 412, 0, 200, Screen.height).AddComponent<BuildGUI>();
		// The train stall menu shows in TrainGarageMode; the build menu keeps BuildGUI's default,
		// BuildMode.
		controller.trainStallPartsMenu.shownInGameState = GameState.TrainGarageMode;
		MenuTab(controller.buildModePartsMenu, "Rails", 0);
		MenuTab(controller.buildModePartsMenu, "Roads", 1);
		MenuTab(controller.buildModePartsMenu, "Ground", 2);
		MenuTab(controller.buildModePartsMenu, "Characters", 3);
		MenuTab(controller.buildModePartsMenu, "Scenery", 4);
		MenuTab(controller.trainStallPartsMenu, "Vehicles", 0);
		Button cheat = Button("ItemUnlockCheat", c, null, -450, 250);
		// The cheat button gets a Text child and the cheat script, but no listener here.
		UI("Text", cheat.transform).AddComponent<Text>();
		cheat.gameObject.AddComponent<ItemUnlockCheatButton>();
		// The parts menu's own switch back to play mode
		Toggle modulesToggle = UI("GameModeToggle (1)", controller.buildModePartsMenu.transform, 0, -270).AddComponent<Toggle>();
		// Turning this toggle on flips it back off and switches the game mode. Writing false fires
		// the listener again with false, which the early return ignores.
		modulesToggle.onValueChanged.AddListener(isOn =>
		{
			if (!isOn) return;
			modulesToggle.isOn = false;
			controller.OnToggledGameMode(true);
		});
		// These two buttons switch state through GameController's static method: into the garage
		// from the build menu, and back to BuildMode from the garage menu.
		Button("TrainGarageButton", controller.buildModePartsMenu.transform, () => GameController.SwitchGameState(GameState.TrainGarageMode), 0, -330);
		Button("BackFromTrainGarage", controller.trainStallPartsMenu.transform, () => GameController.SwitchGameState(GameState.BuildMode), 0, -330);
		UI("TrainSetButton", c, -450, -330).AddComponent<TrainSetButton>();
		UI("RotationButton", c).AddComponent<RotationButton>();

		// The controls of the part the play camera views
		GameObject vehicleHudObject = UI("VehicleHUD", c, 0, -300, 600, 100);
		VehicleHUD vehicleHud = vehicleHudObject.AddComponent<VehicleHUD>();
		vehicleHud.gasPedal = UI("Gas", vehicleHudObject.transform, 250, 0).AddComponent<Toggle>();
		vehicleHud.reverseGear = UI("Reverse", vehicleHudObject.transform, 150, 0).AddComponent<Toggle>();
		vehicleHud.steeringWheel = UI("Steering", vehicleHudObject.transform, -150, 50, 200, 50).AddComponent<Slider>();
		// A minValue of -1 with Slider's default maxValue of 1 gives a range of -1 to 1; the
		// throttle and crane rotation sliders are set the same way.
		vehicleHud.steeringWheel.minValue = -1;
		vehicleHud.throttle = UI("Throttle", vehicleHudObject.transform, -150, 0, 200, 50).AddComponent<Slider>();
		vehicleHud.throttle.minValue = -1;
		// The FirstPerson listener reads CameraManager.PlayCameraMover at click time, not while
		// the scene is built.
		Button("FirstPerson", vehicleHudObject.transform, () => CameraManager.PlayCameraMover.ToggleFirstAndThirdPersonView(), -300, 0);
		vehicleHudObject.SetActive(false);
		GameObject stationHudObject = UI("StationHUD", c, 0, -300, 600, 100);
		// The station and crane Go buttons, Lift and SwitchWagon get no listener here; their
		// scripts hold them as fields.
		stationHudObject.AddComponent<StationHUD>().goButton = Button("Go", stationHudObject.transform, null, 250, 0);
		stationHudObject.SetActive(false);
		GameObject craneHudObject = UI("CraneHUD", c, 0, -300, 600, 100);
		CraneHUD craneHud = craneHudObject.AddComponent<CraneHUD>();
		craneHud.rotationSlider = UI("Rotation", craneHudObject.transform, -150, 0, 200, 50).AddComponent<Slider>();
		craneHud.rotationSlider.minValue = -1;
		craneHud.liftButton = Button("Lift", craneHudObject.transform, null, 50, 0);
		craneHud.switchWagonButton = Button("SwitchWagon", craneHudObject.transform, null, 150, 0);
		craneHud.goButton = Button("Go", craneHudObject.transform, null, 250, 0);
		// Every HUD starts inactive.
		craneHudObject.SetActive(false);

		// The tutorial's guide, with its speech bubble
		GameObject guide = UI("TutorialCharacter", c, -350, 200, 200, 200);
		// The guide has its own Canvas, nested inside the GUI canvas.
		guide.AddComponent<Canvas>();
		TutorialCharacter tutorialCharacter = guide.AddComponent<TutorialCharacter>();
		tutorialCharacter.animator = guide.AddComponent<Animator>();
		Character2D character2D = UI("Character2D", guide.transform).AddComponent<Character2D>();
		character2D.animator = character2D.gameObject.AddComponent<Animator>();
		character2D.speechBubble = UI("Bubble", character2D.transform, 150, 100, 300, 150);
		// The content group is two levels under the bubble: Bubble, then Panel, then Content.
		character2D.speechBubbleContentGroup = UI("Content", UI("Panel", character2D.speechBubble.transform).transform).transform;
		character2D.speechBubble.SetActive(false);

		GameObject joy = UI("JoyMeter", c, 0, 330);
		JoyMeter joyMeter = joy.AddComponent<JoyMeter>();
		GameObject joyHud = UI("JoyMeterHUD", joy.transform);
		joyMeter.joyMeterHUD = joyHud.AddComponent<HUD>();
		joyMeter.meter = UI("Meter", joyHud.transform).AddComponent<Slider>();
		joyMeter.levelText = UI("Level", joyHud.transform).AddComponent<Text>();
		joyMeter.levelTextHighlight = UI("LevelHighlight", joyHud.transform).AddComponent<Text>();
		// The particle systems are plain Nodes without a RectTransform, under JoyMeterHUD with the
		// slider and texts.
		joyMeter.joyParticles = Node("JoyParticles", joyHud.transform).AddComponent<ParticleSystem>();
		joyMeter.levelParticles = Node("LevelParticles", joyHud.transform).AddComponent<ParticleSystem>();
		joyMeter.starHitParticles = Node("StarHitParticles", joyHud.transform).AddComponent<ParticleSystem>();
		joyMeter.joyTweenDuration = 1;

		// Debug tools: frame counter, test counters, deleting the old autosave, and two cameras swapped with key C
		GameObject tools = UI("DebugTools", c, -450, 0);
		FPS fps = tools.AddComponent<FPS>();
		// The DebugTools object carries a Text itself, besides the Label child handed to FPS.
		tools.AddComponent<Text>();
		fps.label = UI("Label", tools.transform).AddComponent<Text>();
		tools.AddComponent<TestCounters>();
		// DeleteLevel is added to the tools object, and its DeleteAutoSave becomes the listener.
		Button("DeleteAutoSave", tools.transform, tools.AddComponent<DeleteLevel>().DeleteAutoSave, 0, -60);
		Node("ScrollDummy", null).AddComponent<DummyScroll>();
		CameraSwapper swapper = Node("CameraSwapper", null).AddComponent<CameraSwapper>();
		swapper.cameras = new Camera[2];
		for (int i = 0; i < 2; i++)
		{
			// Debug camera i stands at z = -30 + 60 i, so -30 for the first and 30 for the second,
			// both at height 30 and each with its own AudioListener.
			swapper.cameras[i] = Node("DebugCamera" + i, swapper.transform, new Vector3(0, 30, -30 + 60 * i)).AddComponent<Camera>();
			swapper.cameras[i].gameObject.AddComponent<AudioListener>();
		}
		// The first debug camera starts as the current one.
		swapper.currentCamera = swapper.cameras[0];

		GameObject garageObject = Node("TrainGarage", null, new Vector3(0, 1000, 0));
		TrainGarage garage = garageObject.AddComponent<TrainGarage>();
		garage.setGroup = Node("SetGroup", garageObject.transform).transform;
		// The set group's collider is 4 by 1 by 10, and a Track child sits under the set group.
		garage.setGroup.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 1, 10);
		Node("Track", garage.setGroup);
		// garageUIGraphics holds one object, which starts inactive.
		garage.garageUIGraphics = new[] { UI("GarageGraphics", c) };
		garage.garageUIGraphics[0].SetActive(false);
		// The enabled and disabled exit buttons share the spot (0, -300); only the enabled one has
		// a listener.
		garage.exitTrainButtonEnabled = Button("ExitTrainEnabled", garage.garageUIGraphics[0].transform, garage.OnEnabledExitTrainButtonClick, 0, -300);
		garage.exitTrainButtonDisabled = Button("ExitTrainDisabled", garage.garageUIGraphics[0].transform, null, 0, -300);
		garage.semaphore = Node("Semaphore", garageObject.transform).AddComponent<Animator>();
	}
}

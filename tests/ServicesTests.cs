// Audio, fade, browser and store links, analytics, the small components and the debug tools (S1-S6), run from
// the start with typed commands; what they print is read from the console.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : GameTest
{
	// What the commands print.
	string Printed(params string[] lines)
	{
		// Console output is redirected while the commands run. The finally block puts the old
		// writer back even if a command throws.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try { Type(lines); }
		finally { Console.SetOut(console); }
		return printed.ToString();
	}

	[Fact]
	public void S1_StoredLevelsReachTheMixerAndTheFunParkPlaysInPlayMode()
	{
		PlayerPrefs.SetString("SFX_LEVEL", "-12");
		PlayerPrefs.SetString("MUSIC_LEVEL", "-30");
		// The levels are stored as strings before the restart, and on start they reach the mixer
		// as the same numbers.
		Restart();
		float level;
		AudioMixer mixer = AudioManager.Instance.masterMixer;
		Assert.True(mixer.GetFloat("sfxLevel", out level));
		Assert.Equal(-12f, level);
		Assert.True(mixer.GetFloat("musicLevel", out level));
		Assert.Equal(-30f, level);

		OpenNewWorld();
		Type("tap GUI/BuildModePartsMenu/Scenery", "drag " + Scenery + "FunParkBooth " + At(4, 4));
		// Dropping any part plays the shared drop sound.
		Assert.Same(DefaultAudio.Instance.dropPartAudio, AudioManager.Instance.sfx.LastPlayed);
		AudioSource music = Engine.FindPath("World/Parts/FunParkBooth/Music").GetComponent<AudioSource>();
		AudioSource jingle = Engine.FindPath("World/Parts/FunParkBooth/Jingle").GetComponent<AudioSource>();
		Assert.False(music.isPlaying);
		Type("tap GUI/GameModeToggle", "wait 0.5");
		// The booth's music runs only in play mode and stops again on return to build mode. A tap
		// plays its jingle clip.
		Assert.True(music.isPlaying);
		Type("tap World/Parts/FunParkBooth");
		Assert.Same(jingle.clip, jingle.LastPlayed);
		Type("tap GUI/GameModeToggle", "wait 0.5");
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void S2_AFadeRunsToItsAlphaThenCallsBack()
	{
		bool done = false;
		Fade.FadeScreen(0, 1, 0.5f, new Color(0, 0, 0, 1), () => done = true);
		Image image = Engine.FindPath("FadeCanvas(Clone)").GetComponent<Image>();
		Type("wait 0.25");
		Assert.False(done);
		// Halfway through a 0.5 second fade from 0 to 1, alpha lies between 0.2 and 0.8 and the
		// callback has not run yet.
		Assert.InRange(image.color.a, 0.2f, 0.8f);
		Type("wait 0.5");
		// By 0.75 seconds in total, the fade has finished, the callback has run and the image is a
		// raycast target.
		Assert.True(done);
		Assert.True(image.raycastTarget);
	}

	[Fact]
	public void S3_TheParentsLinksOpenTheirPagesAndThePageCanAskForTheStore()
	{
		// Each link prints a tag for the opener it uses and the address it opens. The page scripts
		// answer through the same printed lines.
		Assert.Contains("[InAppBrowser] open http://www.google.com", Printed("tap Canvas/Settings/HomePage"));
		Assert.Contains("[ZenvotiaBrowser] open https://social.example/", Printed("tap Canvas/Settings/SocialPage"));
		Assert.Contains("[OpenURL] https://play.google.com/store/apps/details?id=" + Application.identifier, Printed("tap Canvas/Settings/RateUs"));
		Assert.Contains("[InAppBrowser] js SetNativeToTrue()", Printed("js checknative"));
		Assert.Contains("[OpenURL] market://details?id=com.example.game", Printed("js google=com.example.game"));
		Assert.False(Engine.FindPath("Canvas/CrossPromo/PromoButton").activeSelf);
	}

	[Fact]
	public void S4_TheSettingsButtonIsReportedOnlyTheFirstTime()
	{
		Assert.Contains("[Analytics] Menu pressedButton=Settings", Printed("tap Canvas/Settings/SettingsButton"));
		// The report is sent once only, and a restart does not bring it back.
		Assert.DoesNotContain("[Analytics] Menu", Printed("tap Canvas/Settings/SettingsButton"));
		Restart();
		Assert.DoesNotContain("[Analytics] Menu", Printed("tap Canvas/Settings/SettingsButton"));
	}

	[Fact]
	public void S5_TheSmallComponentsDoWhatTheirPartsAsk()
	{
		OpenNewWorld();
		Type("tap GUI/BuildModePartsMenu/Scenery", "drag " + Scenery + "Windmill " + At(4, 4), "drag " + Scenery + "MonkeyTree " + At(6, -4),
			"tap GUI/BuildModePartsMenu/Characters", "drag GUI/BuildModePartsMenu/Characters/ButtonPanel(Clone)/Cow " + At(-6, -4), "wait 1");
		// Each small component acts on its part: the windmill's shadow is shown, the monkey tree's
		// animator runs at 1.5 and the cow's graphics are scaled.
		Assert.True(Engine.FindPath("World/Parts/Windmill/Shadow").activeSelf);
		Assert.Equal(1.5f, Engine.FindPath("World/Parts/MonkeyTree").GetComponent<Animator>().speed);
		Assert.True(Engine.FindPath("World/Parts/Cow/Graphics").transform.localScale.x > 9);

		Transform dummy = Engine.FindPath("ScrollDummy").transform;
		Type("drag 300 300 250 300");
		// A leftward drag of 50 pixels moves the scroll dummy into positive x.
		Assert.True(dummy.position.x > 0);

		Type("tap GUI/GameModeToggle", "wait 0.5", "tap World/Parts/MonkeyTree", "wait 0.5");
		// In play mode, a tap on the monkey tree starts its leaf particles.
		Assert.True(Engine.FindPath("World/Parts/MonkeyTree/Leaves").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void S5_TheLocomotiveSteamsExceptUnderAStationRoof()
	{
		OpenNewWorld();
		// With "Station" as the first piece, the station stands at (-3, 0, 0).
		LayLoop("Station");
		MakeTrain("PassengerWagon");
		Type("drag GUI/TrainSetButton/Locomotive " + At(-1, 2) + " 30", "tap GUI/GameModeToggle", "wait 1");
		ParticleSystem steam = Engine.FindPath("World/Vehicles/Locomotive/Chimney/Steam").GetComponent<ParticleSystem>();
		Assert.True(steam.emission.enabled);
		VehicleDockingSpot station = Engine.FindPath("World/Parts/Station").GetComponent<VehicleDockingSpot>();
		// The test waits up to ten seconds for the locomotive to reach z within 0.5 of 0, which is
		// the station's spot on x = -3, where the steam must be off.
		WaitFor(() => Mathf.Abs(Train().Transform.position.z) <= 0.5f, 10);
		Assert.Equal(-3f, Train().Transform.position.x, 0);
		Assert.False(steam.emission.enabled);
	}

	[Fact]
	public void S6_TheDebugToolsCountSwapCamerasAndDeleteTheOldAutosave()
	{
		PlayerPrefs.SetInt("ID_COUNTER_PPKEY", 7);
		string opened = Printed("tap Canvas/Profiles/Slot0/Empty", "tap Canvas/ProfileEditor/Done", "wait 1", "tap Canvas/LevelSelect/ScrollRight", "wait 1",
			"tap Canvas/LevelSelect/Levels/CreateWorld(Clone)/Group/Play", "wait 2");
		// The stored ID counter of 7 is printed as the user ID when the world opens.
		Assert.Contains("User ID: 7 Level ID: 0", opened);

		Camera first = Engine.FindPath("CameraSwapper/DebugCamera0").GetComponent<Camera>();
		Camera second = Engine.FindPath("CameraSwapper/DebugCamera1").GetComponent<Camera>();
		Assert.True(first.enabled && !second.enabled);
		Type("key C");
		// Key C hands the enabled state from the first debug camera to the second.
		Assert.True(second.enabled && !first.enabled);

		WonderIO.SaveText("old", "AUTOSAVE", string.Empty);
		Type("tap GUI/DebugTools/DeleteAutoSave");
		Assert.False(WonderIO.FileExists("AUTOSAVE"));
		// A second tap finds no file and prints a message instead.
		Assert.Contains("AUTOSAVE file does not exist!", Printed("tap GUI/DebugTools/DeleteAutoSave"));
	}
}

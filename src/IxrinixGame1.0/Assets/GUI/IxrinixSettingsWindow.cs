using UnityEngine;

/// <summary>
/// The settings the parents set: whether the delete buttons of profiles and worlds are shown.
/// </summary>
public static class IxrinixSettingsWindow
{
	public delegate void ToggledDeleteButtonsVisibleHandler(bool visible);
	public static event ToggledDeleteButtonsVisibleHandler onToggledDeleteButtonsVisible;

	const string deleteButtonsPPKey = "DELETE_BUTTONS_ENABLED";

	public static bool AreDeleteButtonsEnabled()
	{
		return PlayerPrefs.GetInt(deleteButtonsPPKey) > 0;
	}

	public static void SetDeleteButtonsEnabled(bool enabled)
	{
		PlayerPrefs.SetInt(deleteButtonsPPKey, enabled ? 1 : 0);
		PlayerPrefs.Save();
		if (onToggledDeleteButtonsVisible != null)
		{
			onToggledDeleteButtonsVisible(enabled);
		}
	}
}

/// <summary>
/// The stored audio levels (decibels for the mixer).
/// </summary>
public static class SettingsWindow
{
	public static float GetStoredSfxLevel()
	{
		return PlayerPrefs.GetFloat("SFX_LEVEL", 0f);
	}

	public static float GetStoredMusicLevel()
	{
		return PlayerPrefs.GetFloat("MUSIC_LEVEL", 0f);
	}
}

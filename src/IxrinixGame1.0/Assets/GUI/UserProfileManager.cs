using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The profiles in the menu's slots, each saved as a file (Profiles/ProfileN.xml), and the active profile.
/// </summary>
public static class UserProfileManager
{
	const string profileFolder = "Profiles";

	static Dictionary<int, UserProfile> profiles = new Dictionary<int, UserProfile>();
	static UserProfile activeProfile;

	public static UserProfile ActiveProfile
	{
		get { return activeProfile; }
		set { activeProfile = value; }
	}

	static string FileName(int slotIndex)
	{
		return "Profile" + slotIndex + ".xml";
	}

	public static UserProfile GetUserProfileInSlot(int slotIndex)
	{
		UserProfile profile;
		if (!profiles.TryGetValue(slotIndex, out profile))
		{
			profile = WonderIO.LoadObject<UserProfile>(FileName(slotIndex), profileFolder);
			if (profile != null)
			{
				profiles[slotIndex] = profile;
			}
		}
		return profile;
	}

	public static void SaveUserProfile(UserProfile profile, bool saveToDisk = true)
	{
		profiles[profile.slotIndex] = profile;
		WonderIO.SaveObject<UserProfile>(profile, FileName(profile.slotIndex), profileFolder);
		if (saveToDisk)
		{
			PlayerPrefs.Save();
		}
		GameEventManager.ThrowSavedProfileEvent(profile);
	}

	/// <summary>
	/// Deletes the profile's file and the files of its worlds.
	/// </summary>
	public static void DeleteUserProfile(UserProfile profile)
	{
		if (profile == null)
		{
			return;
		}
		for (int i = profile.levels.Count - 1; i >= 0; i--)
		{
			profile.DeleteLevel(i);
		}
		WonderIO.DeleteFile(FileName(profile.slotIndex), profileFolder);
		profiles.Remove(profile.slotIndex);
		if (activeProfile == profile)
		{
			activeProfile = null;
		}
	}

	/// <summary>
	/// Forgets the profiles read so far, so that they are read again from their files.
	/// </summary>
	public static void Reload()
	{
		profiles.Clear();
		activeProfile = null;
	}
}

/*
 * Holds the avatar part categories as a Unity asset loaded from Resources, and answers queries
 * about which parts are visible, locked or limited in amount. Per-user and per-level data are
 * pushed into every part by the two Modify methods. Most queries go through GetPartsInCategory,
 * which filters parts by their ignore flag and by whether their package name appears in a
 * pipe-bounded PlayerPrefs string that UnlockGiftPackage appends to. The second class keeps a
 * two-way record of which parts block interaction with which, and each call updates both parts'
 * lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region PartDatabase

[Serializable]
public class PartDatabase : ScriptableObject
{
	#region Parameters

	public List<PartCategory> partCategories;

	#endregion

	/// <summary>
	/// PlayerPrefs key for the received-package string, stored as "|3|5|" with every entry wrapped
	/// in pipes.
	/// </summary>
	private const string giftPackagesPPKey = "GIFT_PACKAGES_PPKEY";
	
	#region Editor only

	/// <summary>
	/// Force all parts to return as available, regardless of received gift packages.
	/// </summary>
	private bool ignoreItemAmountAndAvailability;
	public bool IgnoreItemAmountAndAvailability {
		get { return ignoreItemAmountAndAvailability; }
		set { ignoreItemAmountAndAvailability = value; }
	}

	#endregion

	#region Singleton

	private static PartDatabase instance;
	
	/// <summary>
	/// Loads the asset named "PartDatabase" from a Resources folder on first access. If the load
	/// fails, the field stays null and the next access tries again.
	/// </summary>
	public static PartDatabase Instance 
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load("PartDatabase") as PartDatabase;	
			}
			
			return instance;	
		}
	}

	#endregion

	#region Avatar specific methods

	/// <summary>
	/// Called to modify the avatar parts based on the user's unlocked, modified, and collected parts.
	/// </summary>
	public void ModifyForUser(UserProfile user)
	{
		// Every part gets a call, with null when the user has no entry for its prefab name, so no
		// part is skipped.
		Dictionary<string, PartDataUserMod> userMods = user.GetPartMods();

		for (int i = 0; i < partCategories.Count; i++)
		{
			for (int j = 0; j < partCategories[i].parts.Count; j++)
			{
				if (userMods.ContainsKey(partCategories[i].parts[j].partPrefabName))
				{
					partCategories[i].parts[j].AddUserModification(userMods[partCategories[i].parts[j].partPrefabName]);
				}
				else
				{
					partCategories[i].parts[j].AddUserModification(null);
				}
			}
		}
	}

	/// <summary>
	/// Called to modify the avatar part's amounts based on the level's settings.
	/// </summary>
	public void ModifyForLevel(LevelData levelData)
	{
		// As in ModifyForUser, parts with no level entry are passed null rather than skipped.
		Dictionary<string, PartAmountLevelMod> levelMods = levelData.GetPartAmountMods();

		for (int i = 0; i < partCategories.Count; i++)
		{
			for (int j = 0; j < partCategories[i].parts.Count; j++)
			{
				if (levelMods.ContainsKey(partCategories[i].parts[j].partPrefabName))
				{
					partCategories[i].parts[j].AddLevelModification(levelMods[partCategories[i].parts[j].partPrefabName]);
				}
				else
				{
					partCategories[i].parts[j].AddLevelModification(null);
				}
			}
		}
	}
	
	/// <summary>
	/// Gets a list of parts in the category.
	/// </summary>
	public List<PartData> GetPartsInCategory(string categoryName, bool includeIgnoredParts = false)
	{
		// A gift-package part is kept only if "|name|" occurs in this string. With "|3|5|",
		// packageName "5" matches "|5|", while "35" does not match because the pipes bound each
		// entry.
		string receivedPackages = PlayerPrefs.GetString(giftPackagesPPKey, string.Empty);
		
		List<PartData> ret = new List<PartData>();
		
		for (int i = 0; i < partCategories.Count; i++)
		{
			// Only the first category with a matching name is used. An unknown name returns an
			// empty list.
			if (partCategories[i].categoryName == categoryName)
			{
				for (int j = 0; j < partCategories[i].parts.Count; j++)
				{
					if (!partCategories[i].parts[j].ignore || includeIgnoredParts)
					{
						if (this.ignoreItemAmountAndAvailability)
						{
							ret.Add(partCategories[i].parts[j]);	
						}
						else
						{
							if (partCategories[i].parts[j].isPartOfGiftPackage)
							{
								if(receivedPackages.Contains(string.Format("|{0}|", partCategories[i].parts[j].packageName)))
								{
									ret.Add(partCategories[i].parts[j]);	
								}						
							}
							else
							{
								ret.Add(partCategories[i].parts[j]);	
							}						
						}
					}
				}
				
				return ret;
			}
		}
		
		return new List<PartData>();
	}
	
	/// <summary>
	/// Gets all locked parts for the user.
	/// </summary>
	public List<Queue<PartData>> GetAllLockedPartsForUser()
	{
		// Only parts visible through GetPartsInCategory are counted, so ignored parts and parts in
		// unreceived packages never appear as locked. Categories with no locked parts are left
		// out, so list positions do not match partCategories positions.
		List<Queue<PartData>> lockedParts = new List<Queue<PartData>>();
		
		for (int i = 0; i < partCategories.Count; i++)
		{			
			Queue<PartData> thisCategoryLockedParts = new Queue<PartData>();
			
			List<PartData> partsInCategory = this.GetPartsInCategory(partCategories[i].categoryName);
			
			for (int j = 0; j < partsInCategory.Count; j++)
			{
				if (!partsInCategory[j].isAvailableFromStart)
				{
					if(!partsInCategory[j].IsUnlockedByUser())
					{
						thisCategoryLockedParts.Enqueue(partsInCategory[j]);
					}
				}
			}
			
			if (thisCategoryLockedParts.Count > 0)
			{
				lockedParts.Add(thisCategoryLockedParts);		
			}	
		}
		
		return lockedParts;
	}
	
	/// <summary>
	/// Searches only visible parts, so a part whose gift package was not received returns null.
	/// PlayerPrefs is read once per category.
	/// </summary>
	public PartData GetPartData(string partPrefabName, bool includeIgnoredParts = false)
	{
		for (int i = 0; i < partCategories.Count; i++)
		{
			List<PartData> partsInCategory = this.GetPartsInCategory(partCategories[i].categoryName, includeIgnoredParts);
			
			for (int j = 0; j < partsInCategory.Count; j++)
			{
				if (partsInCategory[j].partPrefabName == partPrefabName)
				{
					return partsInCategory[j];
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Gets all parts, in lists based on category, that have limited amounts
	/// </summary>
	/// <returns>The parts with amounts.</returns>
	public List<List<PartData>> GetAllPartsWithAmounts()
	{
		// Categories with no limited parts are left out, as in GetAllLockedPartsForUser.
		List<List<PartData>> partsWithAmounts = new List<List<PartData>>();

		for (int i = 0; i < partCategories.Count; i++)
		{
			List<PartData> partsWithAmountsInCategory = new List<PartData>();

			List<PartData> partsInCategory = this.GetPartsInCategory(partCategories[i].categoryName);
			
			for (int j = 0; j < partsInCategory.Count; j++)
			{
				if (!partsInCategory[j].amountIsUnlimited)
				{
					partsWithAmountsInCategory.Add(partsInCategory[j]);
				}
			}

			if (partsWithAmountsInCategory.Count > 0)
			{
				partsWithAmounts.Add(partsWithAmountsInCategory);		
			}	
		}

		return partsWithAmounts;
	}

	public string GetCategory(Part part)
	{
		// Strips "Flipped" from the object name, so "HatFlipped" becomes "Hat". Unlike
		// GetPartData, this scans every part regardless of the ignore flag or package.
		string partPrefabName = part.GameObject.name;
		
		if (partPrefabName.Contains("Flipped"))
		{
			partPrefabName = partPrefabName.Replace("Flipped", string.Empty);
		}
		
		for (int i = 0; i < partCategories.Count; i++)
		{
			for (int j = 0; j < partCategories[i].parts.Count; j++)
			{
				if (partCategories[i].parts[j].partPrefabName == partPrefabName)
				{
					return partCategories[i].categoryName;
				}
			}
		}
		
		Debug.LogWarning("Couldn't find " + partPrefabName + " in any part category!");
		
		return string.Empty;
	}
	#endregion

	#region Codes/Packages/QRs

	public void UnlockGiftPackage(int forGameVersion)
	{
		string receivedPackages = PlayerPrefs.GetString(giftPackagesPPKey, string.Empty);

		// The leading pipe is added only to an empty string, so every entry stays pipe-bounded.
		// Unlocking 3 and then 5 gives "|3|" and then "|3|5|". Unlocking the same number twice
		// stores it twice.
		receivedPackages = receivedPackages + (receivedPackages.Length == 0?"|":string.Empty)
				+ string.Format("{0}|", forGameVersion);

		PlayerPrefs.SetString(giftPackagesPPKey, receivedPackages);
		
		Debug.Log("packagesAfterUnlock: " + receivedPackages);
	}

	public int[] GetUnlockedPackages()
	{
		string receivedPackages = PlayerPrefs.GetString(giftPackagesPPKey, string.Empty);
		
		Debug.Log("unlockedPackages: " + receivedPackages);
		
		// RemoveEmptyEntries drops the empty pieces produced by the outer pipes, so "|3|5|" gives
		// [3, 5]. Int32.Parse throws on any entry that is not a number.
		var splitted = receivedPackages.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		var ret = new int[splitted.Length];
		
		for (var i = 0; i < splitted.Length; i++)
		{
			ret[i] = Int32.Parse(splitted[i]);
		}
		
		return ret;
	}

	public bool IsRecievedPackagesEmpty()
	{
		return PlayerPrefs.GetString(giftPackagesPPKey, string.Empty).Length == 0;
	}

	#endregion
}

#endregion

#region Interaction Handler

[Serializable]
public class PartInteractionHandler
{
	[SerializeField]
	private Part _me;

	/// <summary>
	/// Parts on which this part has enforced a block.
	/// </summary>
	[SerializeField]
	private List<Part> _blockedByMe;

	/// <summary>
	/// Parts that currently block this one. Each link is stored in both parts' lists.
	/// </summary>
	[SerializeField]
	private List<Part> _blockingMe;

	/// <summary>
	/// Constructor for a part's interaction handler.
	/// 
	/// A constructor is used to make a child -> parent reference.
	/// </summary>
	public PartInteractionHandler(Part part)
	{
		this._me = part;

		this._blockedByMe = new List<Part>();

		this._blockingMe = new List<Part>();
	}

	/// <summary>
	/// Blocks the on part.
	/// </summary>
	/// <param name="onPart">On part.</param>
	public void EnforceBlock(Part onPart)
	{
		// Nothing stops duplicates. Two EnforceBlock calls add two entries on each side, and one
		// CeaseBlock removes only one of each (List.Remove drops the first match), so the block
		// remains.
		this._blockedByMe.Add(onPart);

		onPart._partInteractionHandler._blockingMe.Add(this._me);
	}

	/// <summary>
	/// Ceases the block.
	/// </summary>
	/// <param name="onPart">On part.</param>
	public void CeaseBlock(Part onPart)
	{
		onPart._partInteractionHandler._blockingMe.Remove(this._me);

		this._blockedByMe.Remove(onPart);
	}

	/// <summary>
	/// Ceases all blocks, not  just from one given part.
	/// </summary>
	public void CeaseAllBlocks()
	{
		// Removes only the blocks this part enforces. Blocks that other parts enforce on this one
		// stay in _blockingMe.
		for (int i = 0; i < this._blockedByMe.Count; i++)
		{
			this._blockedByMe[i]._partInteractionHandler._blockingMe.Remove(this._me);
		}

		this._blockedByMe.Clear();
	}

	/// <summary>
	/// Checks if this parts interaction is blocked by any other part.
	/// </summary>
	public bool IsInteractionBlocked()
	{
		// True while any other part still holds a block on this one.
		return this._blockingMe.Count > 0;
	}
}

#endregion

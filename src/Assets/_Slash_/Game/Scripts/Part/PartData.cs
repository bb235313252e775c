using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PartData
{
    // Data
    public Sprite menuIcon;
    public string partPrefabName;
    public string partCategory;
    public int amount;
    public bool amountIsUnlimited = true;
    public bool isAvailableFromStart = true;
    public bool ignore;
    public bool isPartOfGiftPackage;
    public string packageName = string.Empty;

    // Modifications
    [System.NonSerialized]
    private PartDataUserMod userModification;
    [System.NonSerialized]
    private PartAmountLevelMod levelAmountModification;

    /// <summary>
    /// Adds the user modification.
    /// </summary>
    /// <param name="userMod">User mod.</param>
    public void AddUserModification(PartDataUserMod userMod)
    {
        userModification = userMod;
    }

    /// <summary>
    /// Adds the level modification.
    /// </summary>
    /// <param name="levelMod">Level mod.</param>
    public void AddLevelModification(PartAmountLevelMod levelMod)
    {
        levelAmountModification = levelMod;
    }

    /// <summary>
    /// Gets the user modified amount.
    /// </summary>
    /// <returns>The user modified amount.</returns>
    public int GetUserModifiedAmount()
    {
        if (UserProfileManager.ActiveProfile == null || userModification == null)
        {
            return amount;
        }

        return Mathf.Max(amount, userModification.amount);
    }

    /// <summary>
    /// Gets the level modified amount.
    /// </summary>
    /// <returns>The level modified amount.</returns>
    public int GetLevelModifiedAmount()
    {
        int userModifiedAmount = GetUserModifiedAmount();
        if (UserProfileManager.ActiveProfile == null || levelAmountModification == null)
        {
            return userModifiedAmount;
        }

        return userModifiedAmount + levelAmountModification.amountAdjustment;
    }

    /// <summary>
    /// Determines whether this instance is unlocked by user.
    /// </summary>
    /// <returns><c>true</c> if this instance is unlocked by user; otherwise, <c>false</c>.</returns>
    public bool IsUnlockedByUser()
    {
        if (userModification == null)
        {
            return isAvailableFromStart;
        }

        return userModification.isUnlocked;
    }

    /// <summary>
    /// Determines whether this instance is new.
    /// </summary>
    /// <returns><c>true</c> if this instance is new; otherwise, <c>false</c>.</returns>
    public bool IsNew()
    {
        if (userModification != null)
        {
            return userModification.isNew;
        }

        if (isPartOfGiftPackage)
        {
            return true;
        }

        return false;
    }
}

[System.Serializable]
public class PartDataUserMod
{
    public string partPrefabName;
    public string partCategoryName;
    public int amount;
    public bool isUnlocked;
    public bool isNew;
}

[System.Serializable]
public class PartAmountLevelMod
{
    public string partPrefabName;
    public string partCategoryName;
    public int amountAdjustment;
}

[System.Serializable]
public class PartCategory
{
    public string categoryName;
    public List<PartData> parts;
}

/*
 * Maps integer indices and asset names for avatar heads, faces and bodies to resources loaded from
 * fixed folders, for an editor that steps through them and a portrait that draws them. One
 * instance is loaded lazily from the AvatarAssets resource. On first access it builds merged head
 * and face lists that interleave the boy and girl entries. Bodies share one index space: the
 * shared bodies come first, then slots that resolve to a dark or light variant by a skin flag. A
 * failed load falls back to the asset at index 0, except when index 0 itself fails, which yields
 * null.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class AvatarAssetsDatabase : ScriptableObject 
{
	/// <summary>
	/// Cached asset, set on the first read of Instance and kept from then on.
	/// </summary>
	private static AvatarAssetsDatabase instance = null;
	
	/// <summary>
	/// Inspector lists of resource names; a name containing DarkSkin marks a dark-skinned head.
	/// </summary>
	public List<string> boyHeads;
	public List<string> girlHeads;
	
	public List<string> boyFaces;
	public List<string> girlFaces;
	
	/// <summary>
	/// bodies holds the tone-neutral entries; darkBodies and lightBodies are paired by position,
	/// and only darkBodies' count sizes the index range.
	/// </summary>
	public List<string> bodies;
	public List<string> darkBodies;
	public List<string> lightBodies;
	
	/// <summary>
	/// Built by CreateHeadsList; every head index that callers use refers to this merged list, not
	/// to boyHeads or girlHeads.
	/// </summary>
	private List<string> heads;
	
	private List<string> faces;

	/// <summary>
	/// The merged lists must exist before any static method reads heads or faces, so both builders
	/// run right after the load.
	/// </summary>
	private static AvatarAssetsDatabase Instance
	{
		get
		{
			if (instance == null) 
			{	
				instance = Resources.Load("AvatarAssets") as AvatarAssetsDatabase;
				instance.CreateHeadsList();
				instance.CreateFacesList();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Index 0 is the fallback. GetAvatarPortraitHead does not fall back again when index 0 fails,
	/// so this cannot recurse, though it may return null.
	/// </summary>
	public static Sprite DefaultHeadSprite() 
	{
		Debug.Log("Using default sprite, usually this means something went wrong.");
		return GetAvatarPortraitHead(0);
	}
	
	/// <summary>
	/// Interleaves boy and girl heads: with boys [B0,B1,B2] and girls [G0,G1] the result is
	/// [B0,G0,B1,G1,B2]. The loop runs over boyHeads, so girl entries beyond the boy count are not
	/// included.
	/// </summary>
	private void CreateHeadsList()
	{
		heads = new List<string>();
		
		for (int i = 0; i < boyHeads.Count; i++)
		{
			heads.Add(boyHeads[i]);
			if (i < girlHeads.Count)
				heads.Add(girlHeads[i]);
		}
	}
	
	/// <summary>
	/// Same interleaving as CreateHeadsList, so face indices alternate between boy and girl
	/// entries.
	/// </summary>
	private void CreateFacesList()
	{
		faces = new List<string>();
		for (int i = 0; i < boyFaces.Count; i++)
		{
			faces.Add(boyFaces[i]);
			
			if (i < girlFaces.Count)
				faces.Add(girlFaces[i]);
		}
	}
	
	/// <summary>
	/// Skin tone is read from the name alone; out-of-range indices count as light.
	/// </summary>
	public static bool HeadHasDarkSkin(int index) {
		if (index >= 0 && index < Instance.heads.Count) {
			return Instance.heads[index].Contains("DarkSkin");
		} else {
			return false;
		}
	}
	
	public static Sprite GetAvatarPortraitHead(int index) 
	{
		if (index >= 0 && index < Instance.heads.Count) 
		{
			Sprite sprite = Resources.Load<Sprite>("GUI/Character2D/Heads/" + Instance.heads[index]);
			// A missing resource at a nonzero index falls back to index 0; at index 0 null is
			// returned, which ends the fallback chain.
			if (sprite == null && index != 0) sprite = DefaultHeadSprite();
			return sprite;
		} 
		else 
		{
			return index != 0 ? DefaultHeadSprite() : null; // the default is index 0
		}
	}
	
	/// <summary>
	/// The name is loaded straight from the heads folder, so it need not appear in the merged list.
	/// </summary>
	public static Sprite GetAvatarPortraitHead(string name) {
		if (!String.IsNullOrEmpty(name)) {
			Sprite sprite = Resources.Load<Sprite>("GUI/Character2D/Heads/" + name);
			if (sprite == null) sprite = DefaultHeadSprite();
			return sprite;
		} else {
			return DefaultHeadSprite();
		}
	}
	
	public static string GetAvatarPortraitHeadName(int index) {
		return GetNameOfAsset(index,Instance.heads);
	}
	
	public static int GetNextHeadAssetIndex(int direction, int currentIndex)
	{
		return GetNextAssetIndex(direction,currentIndex,Instance.heads);
	}
	
	public static string GetRandomGirlHeadAssetName(bool withDarkSkin)  {
		// Passing !withDarkSkin and withDarkSkin keeps exactly one tone. True keeps only DarkSkin
		// names and false keeps only the others. At least one name of that tone must exist, or
		// GetRandomAssetName has nothing to index.
		return GetRandomAssetName(GetFilteredHeads(Instance.girlHeads,!withDarkSkin, withDarkSkin));
	}
	
	public static string GetRandomBoyHeadAssetName(bool withDarkSkin)  {
		return GetRandomAssetName(GetFilteredHeads(Instance.boyHeads,!withDarkSkin, withDarkSkin));
	}
	
	public static int GetIndexOfHeadAsset(string name) {
		return GetIndexOfAsset(name, Instance.heads);
	}
	
	/// <summary>
	/// Each name goes to exactly one branch by the DarkSkin substring, and a flag set to true drops
	/// that branch's names.
	/// </summary>
	private static List<string> GetFilteredHeads(List<string> list, bool sortOutDarkSkin, bool sortOutLightSkin) {
		List<string> selectedAssets = new List<string>();
		for (int i = 0; i < list.Count; i++) {
			if (list[i].Contains("DarkSkin")) 
			{
				if (!sortOutDarkSkin) selectedAssets.Add(list[i]);
			} 
			else 
			{
				if (!sortOutLightSkin) selectedAssets.Add(list[i]);
			}
		}
		return selectedAssets;
	}

	public static BodySpriteCollection DefaultBodySpriteCollection(bool isDarkSkin) 
	{
		Debug.Log("Using default sprite, usually this means something went wrong.");
		return GetAvatarBodySpriteCollection(0, isDarkSkin);
	}
	
	/// <summary>
	/// Indices run over bodies and then darkBodies. With 3 bodies and 2 darkBodies, index 4 becomes
	/// slot 1 and loads darkBodies[1] or lightBodies[1] by the skin flag. Index 5 and up go to the
	/// default.
	/// </summary>
	public static BodySpriteCollection GetAvatarBodySpriteCollection(int index, bool darkSkin)
	{
		if (index >= 0 && index < Instance.bodies.Count) 
		{
			BodySpriteCollection bsc = Resources.Load<BodySpriteCollection>("GUI/Character2D/BodySpriteCollections/" + Instance.bodies[index]);
			if (bsc == null && index != 0) bsc = DefaultBodySpriteCollection(darkSkin);
			return bsc;
		} 
		else if (index >= 0 && index < Instance.bodies.Count + Instance.darkBodies.Count)
		{
			index -= Instance.bodies.Count;
			BodySpriteCollection bsc;
			if (darkSkin) 
			{
				bsc = Resources.Load<BodySpriteCollection>("GUI/Character2D/BodySpriteCollections/" + Instance.darkBodies[index]);
			} 
			else 
			{
				bsc = Resources.Load<BodySpriteCollection>("GUI/Character2D/BodySpriteCollections/" + Instance.lightBodies[index]);
			}
			// bodies.Count + index rebuilds the overall index, so only overall index 0 skips the
			// fallback.
			if (bsc == null && Instance.bodies.Count + index != 0) bsc = DefaultBodySpriteCollection(darkSkin);
			return bsc;
		}
		else
		{
			// Index 0 reaches this branch only when bodies and darkBodies are both empty;
			// returning null then stops the fallback recursion.
			return index != 0 ? DefaultBodySpriteCollection(darkSkin) : null; // the default is index 0
		}
	}
	
	public static BodySpriteCollection GetAvatarBodySpriteCollection(string name) {
		if (!String.IsNullOrEmpty(name)) {
			BodySpriteCollection bsc = Resources.Load<BodySpriteCollection>("GUI/Character2D/BodySpriteCollections/" + name);
			// The name already selects its tone, so only the light default is used when it fails.
			if (bsc == null) bsc = DefaultBodySpriteCollection(false);
			return bsc;
		} else {
			return DefaultBodySpriteCollection(false);
		}
	}
	
	/// <summary>
	/// Uses the same index mapping as GetAvatarBodySpriteCollection, so a saved name reloads to the
	/// same index; indices past the combined range give an empty string.
	/// </summary>
	public static string GetAvatarBodySpriteCollectionName(int index, bool darkSkin)
	{
		if (index < Instance.bodies.Count) 
		{
			return GetNameOfAsset(index,Instance.bodies);
		} 
		else if (index < Instance.bodies.Count + Instance.darkBodies.Count) 
		{
			index -= Instance.bodies.Count;
			if (darkSkin) 
			{
				return GetNameOfAsset(index,Instance.darkBodies);
			} 
			else 
			{
				return GetNameOfAsset(index,Instance.lightBodies);
			}
		}
		return String.Empty;
	}
	
	public static int GetNextBodyAssetIndex(int direction, int currentIndex)
	{
		// Wraps over the combined count: with 5 bodies in total, stepping +1 from 4 gives 0, and
		// -1 from 0 gives 4.
		int nextIndex = currentIndex + direction;
		if (nextIndex >= (Instance.bodies.Count + Instance.darkBodies.Count)) 
		{
			nextIndex = 0;
		} 
		else if (nextIndex < 0) 
		{
			nextIndex = Instance.bodies.Count + Instance.darkBodies.Count - 1;
		}
		return nextIndex;
	}
	
	public static int GetRandomBodyAssetIndex()  
	{
		int count = Instance.bodies.Count + Instance.darkBodies.Count;
		// The int overload of Random.Range excludes its upper bound, so the result lies in
		// 0..count-1.
		return UnityEngine.Random.Range(0,count);
	}
		
	/// <summary>
	/// Searches bodies, then lightBodies, then darkBodies. A tone-specific match is shifted by
	/// bodies.Count into the shared index space, so either tone's name gives the same index.
	/// Returns -1 when no list matches.
	/// </summary>
	public static int GetIndexOfBodyAsset(string name) 
	{
		int index = GetIndexOfAsset(name,Instance.bodies);
		if (index < 0) {
			index = GetIndexOfAsset(name,Instance.lightBodies);
			if (index < 0) index = GetIndexOfAsset(name,Instance.darkBodies);
			if (index >= 0) return Instance.bodies.Count + index;
			else return -1;
		} else {
			return index;
		}
	}
	
	public static FaceSpriteCollection DefaultFaceSpriteCollection()
	{
		Debug.Log("Using default sprite, usually this means something went wrong.");
		return GetAvatarFaceSpriteCollection(0);
	}
	
	public static FaceSpriteCollection GetAvatarFaceSpriteCollection(int index)
	{
		if (index >= 0 && index < Instance.faces.Count) 
		{
			FaceSpriteCollection fsc = Resources.Load<FaceSpriteCollection>("GUI/Character2D/FaceSpriteCollections/" + Instance.faces[index]);
			if (fsc == null && index != 0) fsc = DefaultFaceSpriteCollection();
			return fsc;
		} 
		else 
		{
			return index != 0 ? DefaultFaceSpriteCollection() : null; // the default is index 0
		}
	}
	
	public static FaceSpriteCollection GetAvatarFaceSpriteCollection(string name)
	{
		if (!String.IsNullOrEmpty(name)) 
		{
			FaceSpriteCollection fsc = Resources.Load<FaceSpriteCollection>("GUI/Character2D/FaceSpriteCollections/" + name);
			if (fsc == null) fsc = DefaultFaceSpriteCollection();
			return fsc;
		} 
		else 
		{
			return DefaultFaceSpriteCollection();
		}
	}
	
	public static string GetAvatarFaceSpriteCollectionName(int index)
	{
		if (index >= 0 && index < Instance.faces.Count) 
		{
			return GetNameOfAsset(index,Instance.faces);
		}
		return String.Empty;
	}
	
	public static int GetNextFaceAssetIndex(int direction, int currentIndex) {
		return GetNextAssetIndex(direction,currentIndex,Instance.faces);
	}
	
	public static int GetRandomFaceAssetIndex() 
	{
		return GetRandomAssetIndex(Instance.faces);
	}
	
	public static string GetRandomGirlFaceAssetName() 
	{
		return GetRandomAssetName(Instance.girlFaces);
	}
	
	public static int GetIndexOfFaceAsset(string name) 
	{
		return GetIndexOfAsset(name,Instance.faces);
	}
	
	/// <summary>
	/// Wraps only at the ends. A result exactly equal to Count becomes 0, and any negative result
	/// becomes the last index.
	/// </summary>
	private static int GetNextAssetIndex(int dir, int current, List<string> assetList) {
		int index = current + dir;
		if (index < 0) {
			index = assetList.Count - 1;
		} else if (index == assetList.Count) {
			index = 0;
		}
		return index;
	}
	
	private static int GetRandomAssetIndex(List<string> assetList) 
	{
		return UnityEngine.Random.Range(0,assetList.Count);
	}
	
	private static string GetRandomAssetName(List<string> assetList) 
	{
		int n = UnityEngine.Random.Range(0,assetList.Count);
		return assetList[n];
	}
	
	/// <summary>
	/// Linear search for an exact, case-sensitive match; the first match wins, and -1 means absent.
	/// </summary>
	private static int GetIndexOfAsset(string name, List<string> assetList) 
	{
		for (int i = 0; i < assetList.Count; i++) 
		{
			if (assetList[i] == name) 
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Out-of-range indices, including -1 from a failed lookup, give an empty string.
	/// </summary>
	private static string GetNameOfAsset(int index, List<string> assetList) 
	{
		if (index >= 0 && index < assetList.Count) return assetList[index];
		return String.Empty;
	} 
}

/*
 * Builds part GameObjects from prefabs under the Resources "Parts/" folder, either from saved
 * level state or from a name and category chosen while building. Most creators follow the same
 * path: build a resource path, load and instantiate the prefab, parent it according to the current
 * GameController mode, then fetch its Part component and call Init. Restoring from saved state has
 * a fallback that asks PartDatabase for the part's category when the stored folder path loads
 * nothing. Reward parts go the other way, stripping shadow and part components to leave a
 * display-only model.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Part creator. Handles instantiating of parts from
///  - saved game (LevelData)
///  - part database (PartData)
/// </summary>
public class PartCreator {

    static string partResourcePath = "Parts/";

    //---- Responsibilities ----

    public static Part Create(PartStateData partStateData, LevelData levelData, Transform parentGroup)
    {
        Vector3 position = partStateData.position.ConvertToVector3();
        Quaternion rotation = partStateData.rotation.ConvertToQuaternion();
        // An empty stored folder gives "Parts/Name", otherwise "Parts/Folder/Name"; e.g. folder
        // "Wheels" and name "BigWheel" give "Parts/Wheels/BigWheel".
        string prefabPath = string.IsNullOrEmpty(partStateData.partPrefabFolder) ? 
            partResourcePath + partStateData.partPrefabName :
            partResourcePath + partStateData.partPrefabFolder + "/" + partStateData.partPrefabName;
        GameObject loadedPart = (GameObject)Resources.Load(prefabPath);
        // Resources.Load returns null when nothing exists at the path, so a stale or missing
        // folder in the saved data falls through to a second attempt using the category from the
        // part database.
        if (loadedPart == null)
        {
            PartData partData = PartDatabase.Instance.GetPartData(partStateData.partPrefabName, true);
            if (partData != null)
            {
                prefabPath = partResourcePath + partData.partCategory + "/" + partStateData.partPrefabName;
                loadedPart = (GameObject)Resources.Load(prefabPath);
                if (loadedPart == null)
                {
                    Debug.LogError("Tried to create " + partStateData.partPrefabName + " but can't locate the prefab! Investigate!!!");
                    return null;
                }
            }
            else
            {
                Debug.LogError("Tried to create " + partStateData.partPrefabName + " but can't find part data! Investigate!!!");
                return null;
            }
        }

        // The part is placed in world space first; assigning transform.parent afterwards keeps
        // that world pose under the group.
        GameObject part = GameObject.Instantiate(loadedPart, position, rotation);
        part.transform.parent = parentGroup;
        Part partComponent = part.GetComponent<Part>();
        partComponent.Init(partStateData, levelData);

        return partComponent;
    }

    public static Part Create(string partName, string partCategory, Vector3 position)
    {
        if (GameController.InTrainGarageMode)
        {
            // In garage mode the spawn point is moved half a unit back along world Z before
            // instantiation, so the offset applies only in that mode.
            position -= Vector3.forward * 0.5f;
        }
        GameObject part = (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + partCategory + "/" + partName), position, Quaternion.identity);
        // Outside build and garage mode the part keeps no parent and the identity world rotation
        // it was instantiated with.
        if (GameController.InBuildMode)
        {
            part.transform.parent = GameController.PartsGroup;
            part.transform.localRotation = Quaternion.identity;
        }
        else if (GameController.InTrainGarageMode)
        {
            part.transform.parent = TrainGarage.TrainGarageGroup;
            part.transform.localRotation = TrainGarage.GetPartRotation();
        }
        Part component = part.GetComponent<Part>();
        component.partCategory = partCategory;
        component.Init();

        return component;
    }

    public static GameObject CreateRewardPart(string partName, string partCategory)
    {
        // The prefab is instantiated at its default pose, which is overwritten below from the
        // Part's reward position, rotation and uniform scale.
        GameObject part = (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + partCategory + "/" + partName));
        Transform partTransform = part.transform;
        Part partComponent = part.GetComponent<Part>();
        // Object.Destroy takes effect only after the current frame's update, so partComponent's
        // fields can still be read for the rest of this method.
        GameObject.Destroy(partComponent.shadow.gameObject);

        for (int i = 0; i < partComponent.snapPoints.Length; i++)
        {
            partComponent.snapPoints[i].Init(null);
        }

        partTransform.position = partComponent.rewardPosition;
        partTransform.rotation = Quaternion.Euler(partComponent.rewardRotation);
        partTransform.localScale = partComponent.rewardScale * Vector3.one;

        PartComponent[] components = part.GetComponents<PartComponent>();
        for (int i = 0; i < components.Length; i++)
        {
            GameObject.Destroy(components[i]);
        }
        // Once every PartComponent and the Part itself are removed, the returned object is just
        // the model, used for display.
        GameObject.Destroy(partComponent);

        return part;
    }

    const string FLIP_SUFFIX = "Flipped";

    public static Part CreateFlipped(Part part)
    {
        string originalPartName = part.GameObject.name;
        // The suffix is toggled: "Ramp" gives "RampFlipped" and "RampFlipped" gives "Ramp", so
        // flipping twice loads the first prefab again.
        string prefabName = originalPartName.Contains(FLIP_SUFFIX) ? originalPartName.Replace(FLIP_SUFFIX, string.Empty) : originalPartName + FLIP_SUFFIX;
        string prefabPath = partResourcePath + part.partCategory + "/" + prefabName;
        GameObject flippedPart = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath), part.Transform.position, Quaternion.identity);
        if (GameController.InBuildMode)
        {
            flippedPart.transform.parent = GameController.PartsGroup;
        }
        else if (GameController.InTrainGarageMode)
        {
            flippedPart.transform.parent = TrainGarage.TrainGarageGroup;
        }
        // Unlike Create, the flipped part always gets identity local rotation, including in garage
        // mode, and it takes only the source part's position.
        flippedPart.transform.localRotation = Quaternion.identity;
        Part partComponent = flippedPart.GetComponent<Part>();
        partComponent.Init();
        // Here the category is copied after Init, while the other creators set it before calling
        // Init.
        partComponent.partCategory = part.partCategory;

        return partComponent;
    }

    public static GameObject CreatePartEndGraphic(SnapType type)
    {
        // End graphics sit at the root of "Parts/" and are named after the SnapType value; the
        // ghost variant adds a "Ghost" prefix.
        return (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + type.ToString()));
    }

    public static GameObject CreatePartEndGhostGraphic(SnapType type)
    {
        return (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + "Ghost" + type.ToString()));
    }

    public static Part CreateRandomCharacter()
    {
        List<PartData> characterParts = PartDatabase.Instance.GetPartsInCategory("Characters", false);

        // Random.Range with ints excludes the upper bound, so with 3 characters the draw is 0..29,
        // and dividing by 10 gives 0, 1 or 2, each with equal weight.
        int randomCharacterPartIndex = Random.Range(0, characterParts.Count * 10);
        randomCharacterPartIndex /= 10;

        GameObject character = (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + "Characters/" + characterParts[randomCharacterPartIndex].partPrefabName));

        Part characterPartComponent = character.GetComponent<Part>();
        characterPartComponent.partCategory = "Characters";
        characterPartComponent.Init();

        return characterPartComponent;
    }

    public static Part CreateSpecificCharacter(string characterPrefabName)
    {
        GameObject character = (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + "Characters/" + characterPrefabName));
        Part characterPartComponent = character.GetComponent<Part>();
        characterPartComponent.partCategory = "Characters";
        characterPartComponent.Init();

        return characterPartComponent;
    }

    public static Part CreateConsumableItem(ConsumableItemType type, Vector3 position)
    {
        // Consumable prefabs are looked up at the root of "Parts/" by the item type's name, with
        // no category folder and no parent group.
        GameObject item = (GameObject)GameObject.Instantiate(Resources.Load(partResourcePath + type.ToString()), position, Quaternion.identity);
        Part itemPartComponent = item.GetComponent<Part>();
        itemPartComponent.Init();
        return itemPartComponent;
    }
}

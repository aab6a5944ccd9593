/*
 * Builds a mine group from a supplied profile and spawns its mines as child objects. Initialize
 * stores the profile, and the read-only properties all read their values through Profile. AddMine
 * loads a prefab, places it on the grid from the mine's tile id, makes sure MineMapSprite and
 * MineLogic components exist, copies the ids across and initializes the logic. GetMines later
 * collects those mines back from the group's direct children.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Task;

public class MineGroup : MonoBehaviour
{
    public string m_name;
    private MineGroupProfile m_Profile = null;
    public bool IsPrebuilded
    {
        get { return Profile.m_IsPrebuilded; }
    }

    public int m_UpgradeLevel
    {
        get { return Profile.m_StartUpgradeLevel; }
    }

    public MineGroupProfile Profile
    {
        get 
        {
            // Before Initialize runs, each read logs an error and returns a new default profile,
            // so ids and flags read as defaults instead of throwing.
            if (m_Profile == null)
            {
                Debug.LogError("MineGroupProfile is null");
                return new MineGroupProfile();
            }
            return m_Profile; 
        }
        private set
        {
            m_Profile = value;
        }
    }

    public void Initialize(MineGroupProfile profile)
    {
        Profile = profile;
    }

    public int m_id
    {
        get { return Profile.m_Id; }
    }

    public int GlobalMapZoneId
    {
        get { return Profile.m_GlobalMapZoneId; }
    }

    public MineMapSprite[] GetMines()
    {
        List<MineMapSprite> minesList = new List<MineMapSprite>();

        // Only direct children are scanned, and children without a MineMapSprite are skipped.
        foreach (Transform transform in this.transform)
        {
            MineMapSprite mapSprite = transform.GetComponent<MineMapSprite>();
            if (mapSprite != null)
            {
                minesList.Add(mapSprite);
            }
        }
        return minesList.ToArray();
    }

    public MineMapSprite AddMine(MineProfile profile)
    {
        if (profile == null)
        {
            Debug.LogError("Cannot add Mine. MineProfile is null");
            // A null profile returns null before any object is created.
            return null;
        }
        GameObject prefab = DynamicContentProvider.Load<GameObject>("Prefabs/BaseMine");

        GameObject building = UnityEngine.Object.Instantiate<GameObject>(prefab);
        // Parenting under the group is what lets GetMines find this mine later.
        building.transform.parent = transform;

        // position
        Vector2 coords = GameGrid.TileIdToCoords(profile.m_TileId);
        Vector3 pos = GameGrid.GetTileBottomCoord(coords);
        Vector3 center = GameGrid.GetTileCenterCoord(coords);
        // Depth is computed from the tile center's x and y with fixed constants and then offset by
        // the buildings layer.
        float z = -((center.y + 6f) / -4592f * 10f + (6144f - center.x) / 4592f) + GameGrid.BuildingsLayer;
        building.transform.position = new Vector3(pos.x, pos.y, z);

        // add component
        MineMapSprite mineMapSprite = building.GetComponent<MineMapSprite>();
        // The prefab may already carry the component, so it is added only when missing; MineLogic
        // below follows the same rule.
        if (mineMapSprite == null)
        {
            mineMapSprite = building.AddComponent<MineMapSprite>();
        }
        mineMapSprite.m_tileId = profile.m_TileId;
        mineMapSprite.m_mineGroupId = profile.m_GroupId;
        mineMapSprite.m_id = profile.m_Id;
        mineMapSprite.m_mineItemId = profile.m_BaseItemId;
        mineMapSprite.BuildPresetName = profile.m_PresetName;
        building.name = string.Format("Mine ({0})", profile.m_Id);



        MineLogic mineLogic = mineMapSprite.GetComponent<MineLogic>();
        if (mineLogic == null)
        {
            mineLogic = mineMapSprite.gameObject.AddComponent<MineLogic>();
        }

        mineLogic.Initialize(profile);

        return mineMapSprite;
    }
}

[Serializable]
public class MineGroupProfile
{
    /// <summary>
    /// D6 pads to at least six digits, so an id of 42 gives "Group 000042".
    /// </summary>
    public string m_Name { get { return "Group " + m_Id.ToString("D6"); } }
    public int m_Id;
    public bool m_IsPrebuilded;
    public int m_StartUpgradeLevel;
    public int m_GlobalMapZoneId;
    public int m_InstanceItemId;
    public List<MineProfile> m_MineProfiles = new List<MineProfile>();
}

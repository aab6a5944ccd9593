/*
 * Builds and searches one instance's mine groups. Each group is a child GameObject with a
 * MineGroup component that returns its mine sprites through GetMines. CreateMines loads mine
 * profile data, keeps groups with a matching instance item id, creates each one with AddMineGroup
 * and then adds its mines. FindMine, GetMineById and GetMineGroup scan the groups from
 * GetMineGroups and return the first match or null. The file also declares the serializable
 * presets for sprites per build stage and prefabs per upgrade level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Вспомогательный контейнер для хранения логики рудников (Minelogic).
/// </summary>
public class MineContainer : BaseContainer
{
    [SerializeField, HideInInspector]
    private int m_newMineGroupIndex = 0;

    private MinePresets m_minePresets;

    public MineBuildPreset[] Presets
    {
        get
        {
            // The presets load on first access and are cached after that.
            if (m_minePresets == null)
            {
                m_minePresets = MinePresets.LoadPresets();
            }
            return m_minePresets.m_mineBuildPresets;
        }
    }

	public void CreateMines(int instanceItemId)
	{
        MineProfileData mineProfiles = DynamicContentProvider.Load("GameData/MapObjectProfiles/MineProfiles") as MineProfileData;
		if (mineProfiles == null)
		{
			Debug.LogError("Cannot load MineProfileData");
			return;
		}

		var mineGroupProfiles = mineProfiles.m_MineGroups.Where(g => g.m_InstanceItemId == instanceItemId);
		foreach (var groupProfile in mineGroupProfiles)
		{
			MineGroup group = AddMineGroup(groupProfile);
			if (group != null)
			{
                // DontSave keeps Unity from writing the generated group into the scene.
                group.gameObject.hideFlags = HideFlags.DontSave;
                // для каждого профайла рудника, связанного с группой mineGroup, создается копия
                foreach (var mineProfile in groupProfile.m_MineProfiles)
                {
                    group.AddMine(mineProfile);
                }
            }
		}
	}

    // находит рудник по идентификатору тайла
    public MineMapSprite FindMine(int tileId)
    {
        var mineGroups = GetMineGroups();
        // This is a linear scan; when tile ids repeat, the first mine in child order wins.
        foreach (var @group in mineGroups)
        {
            var mines = group.GetMines();
            foreach (var mine in mines)
            {
                if (mine.m_tileId == tileId)
                {
                    return mine;
                }
            }
        }
        return null;
    }

    // находит рудник по идентификатору
    public MineMapSprite GetMineById(int id)
    {
        var mineGroups = GetMineGroups();
        foreach (var @group in mineGroups)
        {
            var mines = group.GetMines();
            foreach (var mine in mines)
            {
                if (mine.m_id == id)
                {
                    return mine;
                }
            }
        }
        return null;
    }

    public MineGroup[] GetMineGroups()
    {
        List<MineGroup> result = new List<MineGroup>();
        // Only direct children are read, on every call with no cache, so a newly added group is
        // seen at once.
        foreach (Transform child in transform)
        {
            MineGroup group = child.GetComponent<MineGroup>();
            if (group != null)
            {
                result.Add(group);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Создает группу рудников по профайлу, если профайл не задан, то возвращает null 
    /// </summary>
    /// <param name="profile"></param>
    public MineGroup AddMineGroup(MineGroupProfile profile)
    {
        if (profile == null)
        {
            Debug.LogError("Cannot create Mine Group. MineGroupProfile is null");
            return null;
        }
        // The name comes from the profile id, e.g. id 3 gives "Group 3".
        GameObject go = new GameObject("Group " + profile.m_Id.ToString());
        MineGroup groupLogic = go.AddComponent<MineGroup>();
        groupLogic.Initialize(profile);
        // The group is initialized first and then attached under this container.
        go.transform.parent = gameObject.transform;
        return groupLogic;
    }

    public MineGroup GetMineGroup(int groupId)
    {
        var groups = GetMineGroups();
        foreach (var group in groups)
        {
            if (group.m_id == groupId)
            {
                return group;
            }
        }
        return null;
    }

    /// <summary>
    /// Возвращает все образцы всех рудников
    /// </summary>
    public MineMapSprite[] GetMines()
    {
        // Without the includeInactive flag, mines on inactive objects are skipped, unlike
        // GetMinesLogic; the search covers every depth, not only mines inside groups.
        return GetComponentsInChildren<MineMapSprite>();
    }

    /// <summary>
    /// Возвращает все логики всех рудников, в том числе и неактивных
    /// </summary>
    public IEnumerable<MineLogic> GetMinesLogic()
    {
        return GetComponentsInChildren<MineLogic>(true);
    }

    public void RefreshAllMines()
    {
        MineGroup[] mineGroups = GetMineGroups();
        foreach (var group in mineGroups)
        {
            MineMapSprite[] mines = group.GetMines();
            foreach (var mineSprite in mines)
            {
                // Null entries are skipped, so a removed sprite does not stop the refresh of the
                // others.
                if (mineSprite != null)
                {
                    mineSprite.Refresh(true);
                }
            }
        }
    }
}

[Serializable]
public class MineBuildPreset
{
    public string m_Name;
    public string m_unbuildedSpriteName;
    public string m_buildingSpriteName;
    public string m_buildedSpriteName;
    public string m_decayingSpriteName;

    /// <summary>
    /// Prefab names per upgrade level, used when the mine is built.
    /// </summary>
    public MineLevelPreset[] BuildedLevelPresets;

}

[Serializable]
public class MineLevelPreset
{
    public int UpgradeLevel;
    public string PrefabName;
}

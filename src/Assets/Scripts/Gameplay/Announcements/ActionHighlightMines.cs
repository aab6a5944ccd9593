/*
 * On the global map, shows a five-second guide on each configured mine that has a MineMapSprite
 * and focuses the map camera on the nearest of them. The action finishes after five seconds, and
 * Terminate hides the guides.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHighlightMines : BaseAction
{
    public MineLogic[] m_Mines;

    public List<BaseGuide> m_GuideObjects = new List<BaseGuide>();

    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowGlobalMap;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        if (globalEvent == this.GlobalEvent)
            return true;
        else
            return false;
    }
    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);

        List<Vector3> points = new List<Vector3>();
        // Mines without a MineMapSprite get no guide and are left out of the nearest search.
        if (this.m_Mines != null && this.m_Mines.Length > 0)
        {
            foreach (var mine in m_Mines)
            {
                MineMapSprite mineMapSprite = mine.GetComponent<MineMapSprite>();
                if (mineMapSprite != null)
                {
                    m_GuideObjects.Add(mineMapSprite.ShowGuide(5f));
                    points.Add(mineMapSprite.transform.position);
                }
            }
        }

        // Squared distances to the map camera pick the nearest sprite: offsets (3,4,0) and (0,6,0)
        // give 25 and 36, so the first wins. With no sprites, the camera focuses on its own
        // position.
        float minimalDistance = float.MaxValue;
        Vector3 toCameraPosition = GameManager.Instance.m_MapCamera.transform.position;
        Vector3 nearestPosition = toCameraPosition;
        foreach (var position in points)
        {
            float distance = (position - toCameraPosition).sqrMagnitude;

            if (distance < minimalDistance)
            {
                minimalDistance = distance;
                nearestPosition = position;
            }
        }

        GameManager.Instance.m_MapCamera.StartFocusing(nearestPosition);
        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
        // Guides that have already been destroyed compare equal to null and are skipped.
        foreach (var item in m_GuideObjects)
            if (item != null)
                item.HideGuide();
    }
}

/*
 * On the global map event, points a timed guide pointer at each configured object and turns the
 * map camera toward whichever object lies nearest to it. StartAction clears all existing pointers
 * first. It then keeps each new pointer in m_GuideObjects so that Terminate hides only those. The
 * action schedules its own finish five seconds after starting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionHighlightObjects : BaseAction
{
    public GameObject[] m_HighlightObjercts;

    public List<UIHighlightPointer.Pointer> m_GuideObjects = new List<UIHighlightPointer.Pointer>();

    private void Awake()
    {
        this.GlobalEvent = global::GlobalEvent.ShowGlobalMap;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        if (globalEvent == this.GlobalEvent)
        {
            return true;
        }
        return false;
    }

    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);
        List<Vector3> cameraPoints = new List<Vector3>();

        GUIManager.Instance.m_Pointer.RemoveAllPointers();
        if (m_HighlightObjercts != null && m_HighlightObjercts.Length > 0)
        {
            foreach (GameObject obj in m_HighlightObjercts)
            {
                // Pointers for map objects are placed through the game camera, and each object's
                // world position becomes a candidate camera target.
                m_GuideObjects.Add(GUIManager.Instance.m_Pointer.ShowPointer(obj.transform, Vector3.zero, GUIManager.Instance.m_GameCamera, this, 5f));
                cameraPoints.Add(obj.transform.position);
            }
        }

        // The nearest target is picked by squared distance, which ranks points the same way as
        // true distance but needs no square root. For example, with the camera at the origin,
        // objects at (3,0,0) and (0,0,2) give 9 and 4, so the second one wins. With no objects,
        // the camera focuses on its own position.
        float minDistance = Single.MaxValue;
        Vector3 mainCamPosition = GameManager.Instance.m_MapCamera.transform.position;
        Vector3 destinationCameraPoint = mainCamPosition;
        foreach (Vector3 position in cameraPoints)
        {
            float newDistance = (position - mainCamPosition).sqrMagnitude;
            if (newDistance < minDistance)
            {
                minDistance = newDistance;
                destinationCameraPoint = position;
            }
        }
        GameManager.Instance.m_MapCamera.StartFocusing(destinationCameraPoint);
        StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
        // Entries are null-checked before hiding, because ShowPointer's result is stored without a
        // check.
        foreach (var obj in m_GuideObjects)
        {
            if (obj != null)
            {
                GUIManager.Instance.m_Pointer.HideSelectedPointer(obj);
            }
        }
    }
}

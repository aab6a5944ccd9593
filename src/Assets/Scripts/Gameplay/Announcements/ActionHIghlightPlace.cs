/*
 * Highlights a list of world positions when the global map is shown. Each position gets a shield
 * prefab loaded at run time, and the map camera focuses on the position nearest the main camera.
 * Terminate destroys every shield that was created.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHIghlightPlace : BaseAction
{
    public Vector3[] m_Places;

    public List<GameObject> m_GuideObjects = new List<GameObject>();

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

        List<Vector3> points = new List<Vector3>(m_Places);

        // The nearest point is picked by squared distance, which orders points the same way as
        // true distance without a square root. With no places, the camera focuses on the main
        // camera's own position.
        float minimalDistance = float.MaxValue;
        Vector3 toCameraPosition = GameManager.Instance.MainCamera.transform.position;
        Vector3 nearestPosition = toCameraPosition;

        foreach (var position in points)
        {
            GameObject guideObject = CreateGuideShield();
            guideObject.transform.position = position;
            UIWorldAnchor anchor = guideObject.GetComponent<UIWorldAnchor>();
            // For a shield that carries a UIWorldAnchor, the anchor's world offset is set to the
            // same position.
            if (anchor != null) anchor.WorldOffset = position;
            m_GuideObjects.Add(guideObject);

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
    public GameObject CreateGuideShield()
    {
        // Returns null when the loaded resource is not a GameObject.
        object resource = DynamicContentProvider.Load("Prefabs/GUI/HighlightShield");
        if (resource is GameObject)
        {
            return GameObject.Instantiate(resource as GameObject);
        }
        return null;
    }

    public override void Terminate()
    {
        base.Terminate();
        // Shields are destroyed from the front until the list is empty, so a second Terminate does
        // nothing.
        for (; m_GuideObjects.Count > 0; )
        {
            Destroy(m_GuideObjects[0]);
            m_GuideObjects.RemoveAt(0);
        }
    }
}

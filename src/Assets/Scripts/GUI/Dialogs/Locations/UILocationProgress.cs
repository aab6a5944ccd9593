/*
 * Builds a horizontal bar of progress segments for a Location, one per entry of its
 * LevelParameters plus a closing segment, and fills them from the location's current level index
 * and victory count. Init must run first: it stores the location, instantiates the segment prefabs
 * into m_Segments, then does a first refresh. Refresh later repaints the same segments without
 * creating new ones. Each segment is a UILocationProgressItem whose type, label and fill are set
 * here.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILocationProgress : MonoBehaviour
{
    /// <summary>
    /// Horizontal spacing between segment origins in local units; segment i sits at x = 105 * i.
    /// </summary>
    private const float SEGMENT_WIDTH = 105f;

    public GameObject m_SegmentPrefab;

    private Location m_Location;
    /// <summary>
    /// The index in this list matches the level parameter index, with one extra trailing segment at
    /// the end.
    /// </summary>
    private List<UILocationProgressItem> m_Segments = new List<UILocationProgressItem>();

    public void Init(Location location)
    {
        m_Location = location;

        CreateSegments();
        RefreshSegments(m_Location.TotalVictoryCount);
    }

    public void Refresh()
    {
        RefreshSegments(m_Location.TotalVictoryCount);
    }

    #region Segments
    private void CreateSegments()
    {
        var victoryCount = 0;
        // There is one more segment than parameters. With transitions [3, 5] there are three
        // segments labelled "3", "8", "8" (a running sum, and the last adds nothing), typed Left,
        // Middle, Right, at x = 0, 105, 210. With no parameters the single segment is Left.
        var count = m_Location.LevelParameters.Count + 1;

        for (int i = 0; i < count; i++)
        {
            if (i < m_Location.LevelParameters.Count)
            {
                victoryCount += m_Location.LevelParameters[i].m_TransitionVictoryCount;
            }

            var segmentType = UILocationProgressItem.SegmentType.Middle;
            if (i == 0)
                segmentType = UILocationProgressItem.SegmentType.Left;
            else if (i == count - 1)
                segmentType = UILocationProgressItem.SegmentType.Right;

            var text = victoryCount.ToString();

            var segment = InstantiateItem();
            // Type is set before message and progress because both read the stored type to hide
            // the label and star on the Right segment.
            segment.SetSegmentType(segmentType);
            segment.SetMessage(text);
            segment.SetProgress(0f);

            segment.transform.localPosition = new Vector3(SEGMENT_WIDTH * i, 0f, 0f);

            m_Segments.Add(segment);
        }
    }
    private void RefreshSegments(int victoryCount)
    {
        var currentParameters = m_Location.CurrentLevelParameters;
        var currentParametersIndex = m_Location.CurrentLevelParametersIndex;
        var currentVictories = m_Location.CurrentLevelVictoryCount;
        // Past the last parameter index, every segment, including the trailing one, is full.
        if (currentParametersIndex >= m_Location.LevelParameters.Count)
        {
            for (int i = 0; i < m_Segments.Count; i++)
            {
                m_Segments[i].SetProgress(1f);
            }
        }
        else if (currentParametersIndex >= 0)
        {
            // Example: index 1 with 2 of 5 needed victories gives segment 0 full, segment 1 at 0.4
            // and segment 2 empty. A negative index leaves all fills untouched.
            var progress = Mathf.Clamp01((float)currentVictories / (float)currentParameters.m_TransitionVictoryCount);
            for (int i = 0; i < currentParametersIndex; i++)
            {
                m_Segments[i].SetProgress(1f);
            }

            m_Segments[currentParametersIndex].SetProgress(progress);

            for (int i = currentParametersIndex + 1; i < m_Segments.Count; i++)
            {
                m_Segments[i].SetProgress(0f);
            }
        }
    }
    #endregion
    
    #region UI tools
    private UILocationProgressItem InstantiateItem()
    {
        var prefab = Instantiate(m_SegmentPrefab) as GameObject;
        // CreateSegments sets localPosition right after this, overriding wherever the parent
        // change left the object. The returned component is null if the prefab lacks
        // UILocationProgressItem.
        prefab.transform.parent = transform;

        return prefab.GetComponent<UILocationProgressItem>();
    }
    #endregion

}

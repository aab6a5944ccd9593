/*
 * Lays out this transform's children on a grid whose first line is centered on the transform,
 * optionally wrapping after maxPerLine cells while keeping each child's z. Reposition first counts
 * the children it will place, which sizes the centered line. It then places them in child order
 * and refreshes scrollbars on a parent UIDraggablePanel.
 */
using UnityEngine;

/// <summary>
/// Simple grid alignment script that centers its visible children.
/// </summary>

[ExecuteInEditMode]
public class UICenteredGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement;
	public float cellWidth	= 200f;
	public float cellHeight	= 200f;
	public int maxPerLine	= 0;
	public bool repositionNow = false;
	public bool hideInactive = true;

	bool mStarted = false;

	void Start ()
	{
		mStarted = true;
		Reposition();
	}

	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>
	/// Orders transforms by name with string.Compare; Reposition itself keeps the children's
	/// hierarchy order.
	/// </summary>
	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }
	
	/// <summary>
	/// Recalculate the position of all elements within the grid, centered on this transform.
	/// </summary>

	public void Reposition ()
	{
		if (!mStarted)
		{
			// Calls before Start are deferred through repositionNow, which Update handles on a
			// later frame.
			repositionNow = true;
			return;
		}
		
		var parentTransform = this.transform;

        int index = 0;
        int line = 0;
        float totalWidth = 0;
        float totalHeight = cellHeight;
        int visibleGameObjectCount = 0;

        for (int i = 0; i < parentTransform.childCount; ++i)
        {
            Transform t = parentTransform.GetChild(i);
            if (!NGUITools.GetActive(t.gameObject) && hideInactive)
            {
                continue;
            }

            ++visibleGameObjectCount;
        }

        if(maxPerLine > 0)
        {
            // The width covers one full line; for example 5 visible children, cellWidth 200 and
            // maxPerLine 3 give 600 and an offsetX of 300, so x runs -300, -100, 100 on each line.
            totalWidth = Mathf.Min(visibleGameObjectCount, maxPerLine) * cellWidth;
        }
        else
        {
            totalWidth = visibleGameObjectCount * cellWidth;
        }

        float offsetX = totalWidth / 2f;
        float offsetY = totalHeight / 2f;

		for (int i = 0; i < parentTransform.childCount; ++i)
		{
			Transform t = parentTransform.GetChild(i);
			if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

			float depth = t.localPosition.z;

			t.localPosition = (arrangement == Arrangement.Horizontal) ?
                new Vector3(cellWidth * index - offsetX, -cellHeight * line, depth) :
                new Vector3(cellWidth * line, -cellHeight * index - offsetY, depth);

			if (++index >= maxPerLine && maxPerLine > 0)
			{
				index = 0;
				++line;
			}
		}

        var panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (panel != null) panel.UpdateScrollbars(true);
	}
}

// Stand-in for NGUI (not rebuilt): lays its children out in cells, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Places the (active) children in cells; before Start it waits for Start.
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = new List<Transform>();
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; i++)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
	}
}

/*
 * Lays out a transform's children on a grid of cellWidth by cellHeight cells, filling rows left to
 * right and wrapping after maxPerLine items, with the whole block anchored to one of nine pivots.
 * Reposition collects the children (skipping inactive ones when hideInactive is set) and
 * optionally sorts them by name. It then writes each child's localPosition while keeping its z,
 * and refreshes the scrollbars of an enclosing UIDraggablePanel. A call made before Start is
 * deferred through repositionNow, which Update consumes once.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIGridPlus : MonoBehaviour
{
	/// <summary>
	/// Direction in which the grid will expand along.
	/// </summary>
	public enum Pivot {
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
	}

	public Pivot pivot;
	public float cellWidth                       = 200f;
	public float cellHeight                      = 200f;
	/// <summary>
	/// Zero or less means no wrapping, so every item sits in a single row.
	/// </summary>
	public int maxPerLine                        = 0;
	public bool hideInactive                     = true;
	
	/// <summary>
	/// Setting this from code or the inspector makes the next Update call Reposition once and clear
	/// the flag.
	/// </summary>
	public bool repositionNow                    = false;
	public bool sorted                           = false;
	
	bool mStarted                                = false;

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
	/// Orders by transform name using string.Compare's culture-sensitive comparison.
	/// </summary>
	public static int SortByName (Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	/// <summary>
	/// Recalculate the position of all elements within the grid, sorting them alphabetically if necessary.
	/// </summary>
	
	public void Reposition()
	{
		// Until Start has run, the layout request is only recorded in repositionNow.
		if (!mStarted) 
		{
			repositionNow = true;
		}
		else
		{
			Transform myTrans    = transform;
			int x                = 0;
			int y                = 0;

			List<Transform> list = new List<Transform>();

			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				// Unity's bool conversion skips destroyed transforms as well as null ones.
				if (t)
				{
					if (hideInactive)
					{
						if (NGUITools.GetActive(t.gameObject))
							list.Add(t);
					}
					else list.Add(t);
				}
			}

			if (sorted) list.Sort(SortByName);

			// These are the zero-based indices of the last row and last column. With 7 items and
			// maxPerLine 3, they are ceil(7/3)-1 = 2 and min(3,7)-1 = 2. The Middle and Center
			// pivots then shift rows and columns by -1 cell, so rows land at +1, 0 and -1 cell
			// heights and columns at -1, 0 and +1 cell widths.
			int linesCountVertical        =  maxPerLine > 0 ? Mathf.CeilToInt((float)list.Count / (float)maxPerLine) - 1 : 0  ;
			int linesCountHorizontal      =  maxPerLine > 0 ? (list.Count > maxPerLine ? maxPerLine : list.Count) - 1 : list.Count - 1     ;

			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				Transform t = list[i];
				
				if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;

				// Only x and y are laid out; the child's existing z is written back unchanged.
				float depth                                                 = t.localPosition.z;
				Vector3 pos                                                 = new Vector3();

				switch (pivot)
				{
				case Pivot.TopLeft      :
				case Pivot.TopCenter    :
				case Pivot.TopRight     : pos.y = -cellHeight * y                                 ; break;
				case Pivot.MiddleLeft   :
				case Pivot.MiddleCenter :
				case Pivot.MiddleRight  : pos.y = -cellHeight * (-linesCountVertical /2f + y)     ; break; 
				case Pivot.BottomLeft   :
				case Pivot.BottomCenter :
				case Pivot.BottomRight  : pos.y = cellHeight * (linesCountVertical - y)           ; break;
				default                 :                                                         ; break;
				}

				switch (pivot)
				{
				case Pivot.TopLeft    :
				case Pivot.MiddleLeft :
				case Pivot.BottomLeft : pos.x = cellWidth * x                                   ; break;
				case Pivot.TopCenter  :
				case Pivot.MiddleCenter :
				case Pivot.BottomCenter: pos.x = cellWidth  * (-linesCountHorizontal /2f + x)   ; break; 
				case Pivot.TopRight   :
				case Pivot.MiddleRight :
				case Pivot.BottomRight: pos.x = cellWidth  * (-linesCountHorizontal + x)        ; break;
				default               :                                                         ; break;
				}

				pos.z = depth;
				t.localPosition = pos;
				// When maxPerLine is zero or less, x never wraps and y stays 0.
				if (++x >= maxPerLine && maxPerLine > 0)
				{
					x = 0;
					++y;
				}
			}

			UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (drag != null) drag.UpdateScrollbars(true);
		}
	}
}

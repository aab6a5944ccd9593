/*
 * Places child transforms into fixed-size cells in name order, either in rows or in columns,
 * wrapping after maxPerLine cells. Each cell is offset by half a cell for the pivot, and each line
 * is shifted along x for the chosen alignment. It also runs in the editor: ticking repositionNow
 * triggers one Reposition on the next Update. Afterwards, a UIDraggablePanel found among the
 * parents has its scrollbars refreshed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAllignedGridPlus : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight        
    }
    
    public enum Allign
    {
        Left,
        Center,
        Right,
    }
    
        public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Pivot pivot;
    public Allign allign;
    public Arrangement arrangement;
    /// <summary>
    /// A value of 0 or less means no wrapping: every child goes on one line.
    /// </summary>
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool repositionNow = false;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
    
    public void Reposition()
    {
        Transform myTrans = transform;
        int placed = 0;
        int line = 0;
        int numLines = 1;
        float lineWidth = 0;
        
        int cSize = 0;

        System.Collections.Generic.List<Transform> children = new System.Collections.Generic.List<Transform>();

        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            // With hideInactive off, inactive children also take up cells.
            if ((!t.gameObject || !t.gameObject.activeSelf) && hideInactive) continue;
            children.Add(t);
            cSize++;
        }

        if (maxPerLine > 0)
        {
            lineWidth = Mathf.Min(cSize, maxPerLine) * cellWidth;
            numLines = cSize / maxPerLine;
        }
        else
        {
            lineWidth = cSize * cellWidth;
        }
        
        // string.Compare is culture-aware rather than numeric, so "Item10" sorts before "Item2".
        children.Sort(SortByName);

        foreach (Transform t in children)
        {
            if ((!t.gameObject || !t.gameObject.activeSelf) && hideInactive) continue;
           
            float depth = t.localPosition.z;
            // Horizontal steps along x within a line and moves down per line. Vertical steps down
            // within a line and moves right per line.
            Vector3 offset = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * placed, -cellHeight * line, depth)
                : new Vector3(cellWidth * line, -cellHeight * placed, depth);
           
            {
                switch (pivot)
                {
                    case Pivot.TopLeft:
                    case Pivot.TopCenter:
                    case Pivot.TopRight:
                        offset.y -= cellHeight / 2f;
                        break;
                    case Pivot.BottomLeft:
                    case Pivot.BottomCenter:
                    case Pivot.BottomRight:
                        offset.y += cellHeight / 2f;
                        break;
                    default:
                        break;
                
                }
                
                switch (pivot)
                {
                    case Pivot.TopLeft:
                    case Pivot.MiddleLeft:
                    case Pivot.BottomLeft:
                        offset.x += cellWidth / 2f;
                        break;
                    case Pivot.TopRight:
                    case Pivot.MiddleRight:
                    case Pivot.BottomRight:
                        offset.x -= cellWidth / 2f;
                        break;
                    default:
                        break;
                }
            }

            switch (allign)
            {
                case Allign.Center:
                    // Alignment always shifts x, even for the Vertical arrangement. In the 7-child
                    // example, full lines shift by (600 - 200) / 2 = 200, so x values 0, 200 and
                    // 400 become -200, 0 and 200. The leftover line uses 7 % 3 = 1 cell and shifts
                    // by 200 * 0 / 2 = 0.
                    offset.x -= line != numLines ? (lineWidth - cellWidth) / 2f : cellWidth * (cSize % maxPerLine - 1) / 2f;
                    break;
                case Allign.Right:
                    // In the same example, full lines shift by 400, so their last cell lands at x
                    // = 0.
                    offset.x -= line != numLines ? lineWidth - cellWidth : cellWidth * (cSize % maxPerLine - 1);
                    break;
            }
            
            t.localPosition = offset;

            // With maxPerLine at 0 or less, line never increases and the full-line branch above is
            // always taken.
            if (++placed >= maxPerLine && maxPerLine > 0)
            {
                placed = 0;
                ++line;
            }
        }

        // FindInParents searches from this object upward, and scrollbars are refreshed only if a
        // panel is found.
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null) drag.UpdateScrollbars(true);
    }
}

/*
 * Serializable layout data for research trees: a ScriptableObject holds layouts, and each layout
 * has an id plus node and edge arrays.
 */
using System;
using UnityEngine;

public class ResearchTreeLayoutObject : ScriptableObject
{
    public ResearchTreeLayout[] layouts;
}

[Serializable]
public class ResearchTreeLayout
{
	public int id;
	public ResearchTreeLayoutNode[] nodes;
    public ResearchTreeLayoutEdge[] edges;

    /// <summary>
    /// Linear scan by node id; a null nodes array or null entries are skipped, so an empty layout
    /// gives false.
    /// </summary>
    public bool ContainsResearch(int researchItemId)
    {
        if (this.nodes != null)
        {
            for (int i = 0, l = this.nodes.Length; i < l; i++)
            {
                if (this.nodes[i] != null && this.nodes[i].id == researchItemId)
                {
                    return true;
                }
            }
        }

        return false;
    }
}

[Serializable]
public class ResearchTreeLayoutNode
{
	public int id;
	public int x;
	public int y;
}

[Serializable]
public class ResearchTreeLayoutEdge
{
	public int t;
	public int x;
	public int y;
	public int w;
	public int h;
}

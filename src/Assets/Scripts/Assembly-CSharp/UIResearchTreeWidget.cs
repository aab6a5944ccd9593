/*
 * Draws a research tree layout inside a draggable panel, creating widgets only for the part near
 * the current scroll position. When data is assigned, the layout's nodes and edges are grouped
 * into chunks by their x coordinate divided by 500. The panel width is set from the largest node
 * x. Every frame, Update compares the container's scroll offset with each chunk's position:
 * widgets of chunks that left the window go back to three object pools, and widgets are popped for
 * chunks that entered it. Research start and finish events refresh, and FindResearchWidget
 * searches, only the widgets of shown chunks, because hidden chunks keep no widget lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class UIResearchTreeWidget : UIDataWidget<ResearchTreeLayout>
{
	private const float SCROLL_DELTA = 2000f;
	private const float CONTENT_CHUNK_SIZE = 500f;
	private const float CONTENT_DISPLAY_SIZE = 1400f;

	[SerializeField]
	private Transform m_Container;
	[SerializeField]
	private UICustomDraggablePanel m_ContainerDraggablePanel;
	[SerializeField]
	private UIBaseButton m_ScrollLeftButton;
	[SerializeField]
	private UIBaseButton m_ScrollRightButton;

	private ResearchManager m_ResearchManager;
	private MonoBehaviourPool m_SmallNodesPool;
	private MonoBehaviourPool m_LargeNodesPool;
	private MonoBehaviourPool m_EdgesPool;
	/// <summary>
	/// Chunks built from the current Data. The list is replaced wholesale on each data change and
	/// is empty when Data is null.
	/// </summary>
	private List<ContentChunk> m_ContentChunks = new List<ContentChunk>();

    public Transform Container
    {
        get { return m_Container; }
    }

    public UICustomDraggablePanel ContainerDraggablePanel
    {
        get { return m_ContainerDraggablePanel; }
    }

    public UIBaseButton ScrollLeftButton
    {
        get { return m_ScrollLeftButton; }
    }

    public UIBaseButton ScrollRightButton
    {
        get { return m_ScrollRightButton; }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_SmallNodesPool = new MonoBehaviourPool("Prefabs/GUI/Research/Research Node Small", Container, false);
        m_LargeNodesPool = new MonoBehaviourPool("Prefabs/GUI/Research/Research Node Large", Container, false);
        m_EdgesPool = new MonoBehaviourPool("Prefabs/GUI/Research/Research Edge", Container, false);
        m_ResearchManager = ResearchManager.Instance;
        // Starting or finishing a research refreshes the node widgets on screen. These two
        // handlers are removed again in OnDestroy.
        m_ResearchManager.ResearchingStart += OnResearchingStarted;
        m_ResearchManager.ResearchingFinish += OnResearchingFinished;
        m_ScrollLeftButton.OnButtonClick += OnScrollLeftButtonClicked;
        m_ScrollRightButton.OnButtonClick += OnScrollRightButtonClicked;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_ResearchManager.ResearchingStart -= OnResearchingStarted;
        m_ResearchManager.ResearchingFinish -= OnResearchingFinished;
    }

	private void OnResearchingStarted(Research sender)
	{
		this.RefreshWidgets();
	}

	/// <summary>
	/// Both scroll buttons move the panel by a fixed 2000 units; the left button uses the negative
	/// value.
	/// </summary>
	private void OnScrollRightButtonClicked(UIBaseControl sender)
	{
		this.ContainerDraggablePanel.Scroll(2000f, 1f);
	}

	private void OnScrollLeftButtonClicked(UIBaseControl sender)
	{
		this.ContainerDraggablePanel.Scroll(-2000f, 1f);
	}

	private void OnResearchingFinished(Research sender)
	{
		this.RefreshWidgets();
	}

	/// <summary>
	/// Refreshes every node widget in every chunk. Only shown chunks hold widgets, so hidden parts
	/// of the tree are not touched, and edge widgets are never refreshed.
	/// </summary>
	private void RefreshWidgets()
	{
		foreach (var contentChunk in m_ContentChunks)
		{
			foreach (var smallNode in contentChunk.m_SmallNodeWidgets)
			{
				smallNode.Refresh();
			}
			foreach (var largeNode in contentChunk.m_LargeNodeWidgets)
			{
				largeNode.Refresh();
			}			
		}
    }

    protected override void OnDataChanged()
    {
        base.OnDataChanged();

		// The order matters. Old chunks are hidden while m_ContentChunks still holds them, so
		// their widgets return to the pools. Then the panel is resized, and new chunks are built
		// with m_Visible false so that the next Update shows the ones in view.
		this.HideAllChunks();
		this.RefreshContentSize();
		this.CreateContentChunks();
    }

    /// <summary>
    /// Returns every visible chunk's widgets to the pools, then deactivates each object the three
    /// pools list, so no widget from the previous data stays on screen.
    /// </summary>
    private void HideAllChunks()
    {
        for (int i = 0; i < m_ContentChunks.Count; i++)
        {
            if (m_ContentChunks[i].m_Visible)
            {
                this.HideContentChunk(m_ContentChunks[i]);
            }
        }

        foreach (var poolObject in m_SmallNodesPool.PoolObjects)
        {
            poolObject.SetActiveAndUpdateWidgets(false);
        }
        foreach (var poolObject in m_LargeNodesPool.PoolObjects)
        {
            poolObject.SetActiveAndUpdateWidgets(false);
        }
        foreach (var poolObject in m_EdgesPool.PoolObjects)
        {
            poolObject.SetActiveAndUpdateWidgets(false);
        }
    }

	/// <summary>
	/// The width is the largest node x plus 500, counted from 0: nodes at x 0, 800 and 2300 give
	/// 2800, and no data or no nodes gives 500. The height is fixed at 100. The panel is then reset
	/// and clamped to the new bounds.
	/// </summary>
	private void RefreshContentSize()
	{
		int num = 0;
		if (Data != null)
		{
			foreach (ResearchTreeLayoutNode researchTreeLayoutNode in Data.nodes)
			{
				if (num < researchTreeLayoutNode.x)
				{
					num = researchTreeLayoutNode.x;
				}
			}
		}
		ContainerDraggablePanel.Size = new Vector2((float)(num + 500), 100f);
		ContainerDraggablePanel.ResetPosition();
		ContainerDraggablePanel.RestrictWithinBounds(true);
	}

	/// <summary>
	/// Groups nodes and edges into chunks keyed by Mathf.RoundToInt(x / 500). A node at x 1240 goes
	/// to chunk 2 (2.48 rounded), and one at x 1260 goes to chunk 3. A chunk exists only for an
	/// index that has at least one node or edge, so indices can be sparse. Edges are placed by
	/// their own x, not by the nodes they join.
	/// </summary>
	private void CreateContentChunks()
	{
		if (Data != null)
		{
			var dictionary = new Dictionary<int, ContentChunk>();

			foreach (var node in Data.nodes)
			{
				int num = Mathf.RoundToInt((float)node.x / 500f);
				ContentChunk contentChunk;
				if (!dictionary.TryGetValue(num, out contentChunk))
				{
					contentChunk = new ContentChunk();
					contentChunk.m_Position = num;
					dictionary[num] = contentChunk;
				}
				contentChunk.m_Nodes.Add(node);
			}
			foreach (var edge in Data.edges)
			{
				int num = Mathf.RoundToInt((float)edge.x / 500f);
				ContentChunk contentChunk;
				if (!dictionary.TryGetValue(num, out contentChunk))
				{
					contentChunk = new ContentChunk();
					contentChunk.m_Position = num;
					dictionary[num] = contentChunk;
				}
				contentChunk.m_Edges.Add(edge);
			}
			m_ContentChunks = new List<ContentChunk>(dictionary.Values);
		}
		else
		{
			m_ContentChunks = new List<ContentChunk>(0);
		}
	}

	/// <summary>
	/// Runs every frame, so chunk visibility follows dragging, button scrolling and FocusResearch
	/// moves.
	/// </summary>
	private void Update()
	{
		this.RefreshDisplayingContent();
	}

    /// <summary>
    /// The view centre in layout units is the negated container x, and chunks within 1400 on either
    /// side are shown. For example, a container x of -3000 gives centre 3000 and range 1600 to
    /// 4400, which covers chunk indices 3 (3.2 rounded) to 9 (8.8 rounded).
    /// </summary>
    private void RefreshDisplayingContent()
    {
        float num = -this.Container.localPosition.x;
        float num2 = num - 1400f;
        float num3 = num + 1400f;

        int num4 = Mathf.RoundToInt(num2 / 500f);
        int num5 = Mathf.RoundToInt(num3 / 500f);

        bool flag = false;

        // Hiding runs before showing, so widgets freed by chunks that left the range are back in
        // the pools before new chunks pop from them.
        for (int i = 0; i < m_ContentChunks.Count; i++)
        {
            if (m_ContentChunks[i].m_Visible && (m_ContentChunks[i].m_Position < num4 || m_ContentChunks[i].m_Position > num5))
            {
                this.HideContentChunk(m_ContentChunks[i]);
                flag = true;
            }
        }

        for (int i = 0; i < m_ContentChunks.Count; i++)
        {
            if (!m_ContentChunks[i].m_Visible && m_ContentChunks[i].m_Position >= num4 && m_ContentChunks[i].m_Position <= num5)
            {
                this.ShowContentChunk(m_ContentChunks[i]);
            }
        }

        // When at least one chunk was hidden this frame, each object listed by the three pools is
        // deactivated. Objects that ShowContentChunk pops are switched on there with
        // SetActiveAndUpdateWidgets(true).
        if (flag)
        {
            foreach (var poolObject in m_SmallNodesPool.PoolObjects)
            {
                poolObject.SetActiveAndUpdateWidgets(false);
            }
            foreach (var poolObject in m_LargeNodesPool.PoolObjects)
            {
                poolObject.SetActiveAndUpdateWidgets(false);
            }
			foreach (var poolObject in m_EdgesPool.PoolObjects)
			{
				poolObject.SetActiveAndUpdateWidgets(false);
			}
        }
    }

    /// <summary>
    /// Marks the chunk shown and pops one widget per node and per edge. A node whose id
    /// ResearchManager cannot find gets no widget. Regular and RegularGold research use the small
    /// pool and every other type uses the large one. The chunk's widget lists record what
    /// HideContentChunk must push back.
    /// </summary>
    private void ShowContentChunk(ContentChunk chunk)
    {
        chunk.m_Visible = true;

        foreach (var node in chunk.m_Nodes)
        {
            var research = m_ResearchManager.FindResearch(node.id);
            if (research != null)
            {
                UIResearchTreeNode nodeWidget;
                if (research.Item.m_ResearchType == ResearchType.Regular || research.Item.m_ResearchType == ResearchType.RegularGold)
                {
                    var poolObject = m_SmallNodesPool.Pop();
                    poolObject.SetActiveAndUpdateWidgets(true);

                    nodeWidget = poolObject.GetComponent<UIResearchTreeNode>();
                    nodeWidget.Data = research;
                    chunk.m_SmallNodeWidgets.Add(nodeWidget);
                }
                else
                {
                    var poolObject = m_LargeNodesPool.Pop();
                    poolObject.SetActiveAndUpdateWidgets(true);

                    nodeWidget = poolObject.GetComponent<UIResearchTreeNode>();
                    nodeWidget.Data = research;
                    chunk.m_LargeNodeWidgets.Add(nodeWidget);
                }

                var nodeTransform = nodeWidget.GetComponent<Transform>();
                // Nodes get z -1 and edges z 0, so the two kinds sit at different depths.
                nodeTransform.localPosition = new Vector3(node.x, node.y, -1f);
            }
        }

        foreach (var edge in chunk.m_Edges)
        {
            var poolObject = m_EdgesPool.Pop();
            poolObject.SetActiveAndUpdateWidgets(true);

            var edgeWidget = poolObject.GetComponent<UIResearchTreeEdge>();
            // Edges carry no research; their look comes only from the layout width, height and
            // sprite type t.
            edgeWidget.Size = new Vector2(edge.w, edge.h);
            edgeWidget.SpriteType = edge.t;
            chunk.m_EdgeWidgets.Add(edgeWidget);

            var edgeTransform = edgeWidget.GetComponent<Transform>();
            edgeTransform.localPosition = new Vector3(edge.x, edge.y, 0f);
        }
    }

    /// <summary>
    /// Reverses ShowContentChunk. It clears each node widget's Data before pushing it, so a reused
    /// widget holds no old research, and removes any guide pointer attached to it. It then empties
    /// the widget lists, so later refreshes and searches skip this chunk. If GUIManager is missing,
    /// pointers are left alone.
    /// </summary>
    private void HideContentChunk(ContentChunk chunk)
    {
        var guiManager = GUIManager.Instance;

        chunk.m_Visible = false;
        
        foreach (var smallNode in chunk.m_SmallNodeWidgets)
        {
            smallNode.Data = null;
            m_SmallNodesPool.Push(smallNode.gameObject);

            if (guiManager)
            {
                guiManager.m_Pointer.HidePointer(smallNode);
            }
        }
        chunk.m_SmallNodeWidgets.Clear();

        foreach (var largeNode in chunk.m_LargeNodeWidgets)
        {
            largeNode.Data = null;
            m_LargeNodesPool.Push(largeNode.gameObject);

            if (guiManager)
            {
                guiManager.m_Pointer.HidePointer(largeNode);
            }
        }
        chunk.m_LargeNodeWidgets.Clear();

        foreach (var edge in chunk.m_EdgeWidgets)
        {
            m_EdgesPool.Push(edge.gameObject);
        }
        chunk.m_EdgeWidgets.Clear();
    }
    
    /// <summary>
    /// Looks the node up in the layout data rather than among widgets, so it works even when the
    /// node's chunk is not shown. The panel moves to -x + offset; a node at x 1200 with offset -570
    /// gives -1770. Existing pointers are removed first, and a new one follows one second later if
    /// requested. Nothing happens if no node has the id.
    /// </summary>
    public void FocusResearch(int researchItemId, bool showPointer, float offset)
    {
        if (Data != null)
        {
            var researchLayoutNode = this.Data.nodes.FirstOrDefault(arg => arg.id == researchItemId);
            if (researchLayoutNode != null)
            {
                GUIManager.Instance.m_Pointer.RemoveAllPointers();
                
                ContainerDraggablePanel.MoveToPosition(-researchLayoutNode.x + offset);

                if (showPointer)
                {
                    StartCoroutine(ShowResearchPointer(1f, researchItemId));
                }
            }
        }
    }

    /// <summary>
    /// After the delay, the widget is searched for among shown chunks only, so no pointer appears
    /// if the focused node's chunk has not been shown by then. The pointer uses the widget's
    /// transform with a zero offset, the camera of the enclosing window and a value of 5.
    /// </summary>
    private IEnumerator ShowResearchPointer(float delay, int researchItemId)
    {
        yield return new WaitForSeconds(delay);

        var nodeWidget = this.FindResearchWidget(researchItemId);
        if (nodeWidget != null)
        {
            GUIManager.Instance.m_Pointer.ShowPointer(nodeWidget.GetComponent<Transform>(), Vector3.zero, base.GetComponentInParent<UIBaseWindow>().WindowCamera, nodeWidget, 5f);   
        }
    }

    /// <summary>
    /// Scans the small widgets and then the large widgets of each chunk, and returns the first
    /// whose research item id matches, or null. Only shown chunks keep widgets, so a node outside
    /// the visible range is not found.
    /// </summary>
    public UIResearchTreeNode FindResearchWidget(int researchItemId)
    {
        foreach (var contentChunk in m_ContentChunks)
	    {
            foreach (var widget in contentChunk.m_SmallNodeWidgets)
            {
                if (widget.Data != null && widget.Data.Item.m_itemId == researchItemId)
                {
                    return widget;
                }
            }
            foreach (var widget in contentChunk.m_LargeNodeWidgets)
            {
                if (widget.Data != null && widget.Data.Item.m_itemId == researchItemId)
                {
                    return widget;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Bookkeeping for one chunk. m_Position is the rounded x/500 index, and m_Nodes and m_Edges
    /// are filled once in CreateContentChunks. The three widget lists are non-empty only while
    /// m_Visible is true.
    /// </summary>
    private class ContentChunk
    {
        public int m_Position;
        public bool m_Visible;

        public List<ResearchTreeLayoutNode> m_Nodes = new List<ResearchTreeLayoutNode>();
        public List<ResearchTreeLayoutEdge> m_Edges = new List<ResearchTreeLayoutEdge>();

        public List<UIResearchTreeNode> m_SmallNodeWidgets = new List<UIResearchTreeNode>();
        public List<UIResearchTreeNode> m_LargeNodeWidgets = new List<UIResearchTreeNode>();
        public List<UIResearchTreeEdge> m_EdgeWidgets = new List<UIResearchTreeEdge>();
    }
}

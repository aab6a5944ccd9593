/*
 * Shows a slide-out list of research entries for the current layout and re-raises a research
 * chosen there as its own ResearchSelect event. Child layout widgets are gathered at
 * initialisation. On each data change all of them are hidden, and only the one whose LayoutId
 * matches Data.id is shown, fed with the layout nodes that transport items require, ordered by x.
 * The open and close buttons flip ContentOpened, which swaps the visible buttons and tweens the
 * content up by the layout's ContentSize or back to the origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;

public class UIResearchWindowNavigation : UIDataWidget<ResearchTreeLayout>
{
    private static readonly Vector3 CLOSED_CONTENT_POSITION = new Vector3(0f, 0f);
    private const float ANIMATION_DURATION = 0.5f;

    public event Action<UIResearchWindowNavigation, Research> ResearchSelect;

    [SerializeField]
    private Transform m_Content;
    [SerializeField]
    private UIBaseButton m_OpenButton;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIBaseButton m_LargeCloseButton;

    private List<UIResearchWindowNavigationLayout> m_LayoutWidgets = new List<UIResearchWindowNavigationLayout>();
    private bool m_ContentOpened;

    public Transform Content
    {
        get { return m_Content; }
    }

    public UIBaseButton OpenButton
    {
        get { return m_OpenButton; }
    }

    public UIBaseButton CloseButton
    {
        get { return m_CloseButton; }
    }

    public UIBaseButton LargeCloseButton
    {
        get { return m_LargeCloseButton; }
    }

    public List<UIResearchWindowNavigationLayout> LayoutWidgets 
    { 
        get { return m_LayoutWidgets; } 
    }

    public UIResearchWindowNavigationLayout DisplayingLayout
    {
        get;
        private set;
    }

    /// <summary>
    /// Setting the same value does nothing; a change updates the buttons and starts the tween.
    /// </summary>
    public bool ContentOpened
    {
        get { return m_ContentOpened; }
        set
        {
            if (m_ContentOpened != value)
            {
                m_ContentOpened = value;
                this.RefreshContentPosition();
            }
        }
    }


    protected override void OnInitialize()
    {
        base.OnInitialize();

        // The set of layout widgets is fixed here; widgets added later are neither subscribed nor
        // shown.
        base.GetComponentsInChildren<UIResearchWindowNavigationLayout>(this.m_LayoutWidgets);

        this.Content.localPosition = CLOSED_CONTENT_POSITION;
        this.OpenButton.gameObject.SetActive(true);
        this.CloseButton.gameObject.SetActive(false);
        this.LargeCloseButton.gameObject.SetActive(false);

        this.OpenButton.OnButtonClick += OnOpenButtonClicked;
        this.CloseButton.OnButtonClick += OnCloseButtonClicked;
        this.LargeCloseButton.OnButtonClick += OnCloseButtonClicked;

        foreach (var item in this.LayoutWidgets)
        {
            item.ResearchSelect += OnResearchSelected;
        }
    }

    protected override void OnDataChanged()
    {
        base.OnDataChanged();
        this.Refresh();
    }

    /// <summary>
    /// Runs on every data change and also reapplies the content position, so an open panel adjusts
    /// to the new layout's height. With null data, or no widget matching Data.id, nothing is shown,
    /// and an open panel moves to zero, which is the closed position.
    /// </summary>
    private void Refresh()
    {
        this.DisplayingLayout = null;

        foreach (var item in this.LayoutWidgets)
        {
            item.gameObject.SetActiveAndUpdateWidgets(false);
            item.Data = null;
        }

        if (this.Data != null)
        {
            this.DisplayingLayout = this.LayoutWidgets.FirstOrDefault(arg => arg.LayoutId == this.Data.id);
            if (this.DisplayingLayout != null)
            {
                var transportItemResearchItemNodes = this.GetTransportItemResearchItemNodes();
                // Ascending x puts the entries in the same left-to-right order as the tree.
                transportItemResearchItemNodes.Sort((n1, n2) => n1.x.CompareTo(n2.x));

                this.DisplayingLayout.gameObject.SetActiveAndUpdateWidgets(true);
                this.DisplayingLayout.Data = transportItemResearchItemNodes;
            }
        }

        this.RefreshContentPosition();
    }

    private void OnResearchSelected(UIResearchWindowNavigationLayout sender, Research research)
    {
        if (this.ResearchSelect != null)
        {
            this.ResearchSelect(this, research);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        this.ContentOpened = false;
    }

    private void OnOpenButtonClicked(UIBaseControl sender)
    {
        this.ContentOpened = true;
    }

    /// <summary>
    /// While closed, only the open button shows; while open, both close buttons show. Each call
    /// starts a new 0.5 second tween from the current position, so a call during motion continues
    /// from where the content is.
    /// </summary>
    private void RefreshContentPosition()
    {
        this.OpenButton.gameObject.SetActive(!this.ContentOpened);
        this.CloseButton.gameObject.SetActive(this.ContentOpened);
        this.LargeCloseButton.gameObject.SetActive(this.ContentOpened);

        if (this.ContentOpened)
        {
            Vector3 position;
            if (DisplayingLayout != null)
            {
                position = new Vector3(0f, DisplayingLayout.ContentSize);
            }
            else
            {
                position = Vector3.zero;
            }

            DOTween.To(() => this.Content.localPosition, value => this.Content.localPosition = value, position, ANIMATION_DURATION);
        }
        else
        {
            DOTween.To(() => this.Content.localPosition, value => this.Content.localPosition = value, CLOSED_CONTENT_POSITION, ANIMATION_DURATION);
        }
    }

    /// <summary>
    /// Collects, without duplicates, the nodes of this layout that appear in any transport item's
    /// lock research list, in the order the items and ids are met. Ids not in this layout are
    /// skipped. Data must be set.
    /// </summary>
    private List<ResearchTreeLayoutNode> GetTransportItemResearchItemNodes()
    {
        var list = new List<ResearchTreeLayoutNode>(16);
        foreach (var item in PrefabData<ItemManager>.Instance.GetItems<TransportItem>(false))
        {
            for (int i = 0; i < item.m_LockParametersEx.m_Researches.Length; i++)
            {
                var researchId = item.m_LockParametersEx.m_Researches[i];
                var node = this.Data.nodes.FirstOrDefault(n => n.id == researchId);
                if (node != null && !list.Contains(node))
                {
                    list.Add(node);
                }
            }
        }
        return list;
    }
}

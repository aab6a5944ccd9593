/*
 * Shows crate rewards one batch at a time from a CrateOpenWindowData whose allRewards list is
 * consumed from the front. OpenWindow closes at once when the data or batches are missing;
 * otherwise it sets the caption and image and builds the first batch. In normal mode the Open
 * button plays the views' alpha tweens, and their end swaps in the Collect button; in instant mode
 * Collect shows straight away. Collect and Close both fly every view's item to the top layer, then
 * show the next batch, or close when none remain. Buttons are also reachable by test scripts
 * through an id or a tag.
 */
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UICrateOpenWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIGridPlus m_rewardItemGrid;

    [SerializeField]
    private UIBaseButton m_closeWindow;

    [SerializeField]
    private UIBaseButton m_openButton;

    [SerializeField]
    private UIBaseButton m_collectButton;

    [SerializeField]
    private UITexture m_crateImage;

    [SerializeField]
    private UILabel m_WindowCaption;

    [SerializeField]
    private GameObject m_rewardItemPrefab;

    [SerializeField]
    private GameObject m_rewardInstantItemPrefab;

    [SerializeField]
    private GameObject m_CounterObject;

    [SerializeField]
    private UILabel m_CounterLabel;

    [SerializeField]
    private Transform m_ResizebleBackground;

    /// <summary>
    /// Background scales indexed by the number of rewards in a batch; counts past the end of the
    /// list use the last entry.
    /// </summary>
    [SerializeField]
    private List<Vector3> m_ResizebleBackgroundScales;

    /// <summary>
    /// Holds the caller's own allRewards list, so the batches that UpdateRewards removes are gone
    /// from the caller's list too.
    /// </summary>
    private CrateOpenWindowData m_windowData;

    private int m_currentAnimIndex;

    private List<UIItemView> m_itemViewList = new List<UIItemView>();

    private Texture m_crateTexture;

    /// <summary>
    /// Empties the grid when the window is created and subscribes the buttons; Collect and Close
    /// share one handler.
    /// </summary>
    private void Awake()
    {
        Tools.DestroyAllChildren(m_rewardItemGrid.transform);
        m_closeWindow.OnButtonClick += OnCloseWindowClick;
        m_collectButton.OnButtonClick += OnCloseWindowClick;
        m_openButton.OnButtonClick += OnOpenRewardsClick;
    }

    private void OnDestroy()
    {
        // Releases the displayed texture through ImageManager, pairing with the GetTexture call in
        // UpdateCrateInfo.
        ImageManager.Instance.ReleaseTexture(m_crateImage.mainTexture);
        m_closeWindow.OnButtonClick -= OnCloseWindowClick;
        m_collectButton.OnButtonClick -= OnCloseWindowClick;
        m_openButton.OnButtonClick -= OnOpenRewardsClick;
    }

    protected override void OnOpened(object context)
    {
        m_windowData = context as CrateOpenWindowData;
        OpenWindow();
    }

    private void UpdateCrateInfo()
    {
        // Without a crate only the generic caption is set, and m_crateTexture keeps its previous
        // value, which is null on a first open.
        if (m_windowData.crate != null)
        {
            m_crateTexture = ImageManager.Instance.GetTexture(m_windowData.crate.m_itemId, TextureType._256);
            m_WindowCaption.text = LocMan.GetStr(m_windowData.crate.m_itemNameKey);
        }
        else
        {
            m_WindowCaption.text = LocMan.GetStr("crate_window_caption");
        }
        m_crateImage.mainTexture = m_crateTexture;
    }

    private void UpdateRewards()
    {
        Tools.DestroyAllChildren(m_rewardItemGrid.transform);
        m_itemViewList.Clear();
        m_currentAnimIndex = 0;
        GameObject original = (!m_windowData.isInstantMode) ? m_rewardItemPrefab : m_rewardInstantItemPrefab;
        List<ItemPrice> list = m_windowData.allRewards[0];
        // The counter counts the current batch and shows only while more than one batch is left;
        // e.g. three batches show "3", then "2", then no counter for the last.
        m_CounterObject.SetActive(m_windowData.allRewards.Count > 1);
        m_CounterLabel.text = m_windowData.allRewards.Count.ToString();
        // The batch is removed before its views are built, so allRewards.Count afterwards is the
        // number still waiting, which OnCloseWindowClick checks.
        m_windowData.allRewards.RemoveAt(0);
        foreach (ItemPrice item in list)
        {
            BaseItem item2 = PrefabData<ItemManager>.Instance.GetItem(item.m_ItemId);
            GameObject gameObject = Tools.Instantiate(original, m_rewardItemGrid.gameObject);
            UIItemView component = gameObject.GetComponent<UIItemView>();
            // The amount text is empty for amounts of 1 or less, so single items show no number.
            component.Init(LocMan.GetStr(item2.m_itemNameKey), item.m_ItemId, (item.m_Amount <= 1) ? string.Empty : item.m_Amount.ToString());
            component.Item = item2;
            component.Amount = item.m_Amount;
            if (item2.m_InventoryBack == ItemInventoryBack.Gold)
            {
                component.SetBackgroundType(UIItemView.BackgroundType.Gold);
            }
            else
            {
                component.SetBackgroundType(UIItemView.BackgroundType.Default);
            }
            if (!m_windowData.isInstantMode)
            {
                // Normal-mode views have a child named CrateImage that receives the crate texture;
                // instant-mode views are not searched for it.
                component.transform.FindChild("CrateImage").GetComponent<UITexture>().mainTexture = m_crateTexture;
            }
            m_itemViewList.Add(component);
        }
        m_rewardItemGrid.repositionNow = true;
        if (m_ResizebleBackground != null && m_ResizebleBackgroundScales != null)
        {
            // With five scales, a batch of 3 rewards uses index 3 and a batch of 7 uses the last
            // scale.
            if (m_ResizebleBackgroundScales.Count > list.Count)
            {
                m_ResizebleBackground.localScale = m_ResizebleBackgroundScales[list.Count];
            }
            else
            {
                m_ResizebleBackground.localScale = Enumerable.Last(m_ResizebleBackgroundScales);
            }
        }
        if (m_windowData.isInstantMode)
        {
            m_collectButton.gameObject.SetActive(true);
            m_openButton.gameObject.SetActive(false);
        }
        else
        {
            m_openButton.gameObject.SetActive(true);
            m_collectButton.gameObject.SetActive(false);
        }
    }

    private void OpenWindow()
    {
        // Absent or empty data closes the window right away, which lets UpdateRewards read
        // allRewards[0] without a check.
        if (m_windowData == null || m_windowData.allRewards == null || m_windowData.allRewards.Count == 0)
        {
            Close();
            return;
        }
        UpdateCrateInfo();
        UpdateRewards();
    }

    private void PlayAnim()
    {
        foreach (UIItemView itemView in m_itemViewList)
        {
            TweenAlpha[] tweens = itemView.GetComponentsInChildren<TweenAlpha>();
            // Only the first tween of each view reports its end; the first of these to finish
            // swaps the buttons, and later ones repeat the same swap.
            tweens[0].onFinished = OnAnimationEnd;
            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].enabled = true;
            }
        }
    }

    public void OnAnimationEnd(UITweener tween)
    {
        m_collectButton.gameObject.SetActive(true);
        m_openButton.gameObject.SetActive(false);
    }

    private void OnOpenRewardsClick(UIBaseControl obj)
    {
        PlayAnim();
    }

    private void OnCloseWindowClick(UIBaseControl obj)
    {
        foreach (UIItemView itemView in m_itemViewList)
        {
            // Each view's emit position is converted from this window's camera to the top-layer
            // camera, so the fly animation starts where the item appears on screen.
            Vector3 pos = Tools.ConvertFromOneCameraToAnother(WindowCamera, GUIManager.Instance.m_TopLayerCamera, itemView.EmitObject.transform.position);
            UiUtility.ShowFlyAnimationForItem(pos, itemView.Amount, itemView.Item.m_itemId);
        }
        // Remaining batches replace the current views; the window closes only after the last batch
        // is collected.
        if (m_windowData.allRewards != null && m_windowData.allRewards.Count > 0)
        {
            UpdateRewards();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Test hook: sends the event's string name to the Open or Collect button via SendMessage and
    /// returns whether the component id was handled.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonOpen)
        {
            m_openButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        if (componentIdentifier == ComponentId.ButtonCollect)
        {
            m_collectButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the test tags CLOSE, OPEN and COLLECT to button objects; any other tag falls back to
    /// the base window.
    /// </summary>
    public override GameObject LocateWidget(string tag)
    {
        if (tag == "CLOSE")
        {
            return m_closeWindow.gameObject;
        }
        if (tag == "OPEN")
        {
            return m_openButton.gameObject;
        }
        if (tag == "COLLECT")
        {
            return m_collectButton.gameObject;
        }
        return base.LocateWidget(tag);
    }
}

/*
 * Lists the quarters waiting to be built in one city building zone and lets the player start one.
 * It can also point a guide at a specific quarter. OnOpened resolves the city from ContextData,
 * then filters and sorts the quarters and adjusts the layout when only one is listed. It creates a
 * list item per quarter and can scroll to a focus quarter. A build request flows through
 * BuildQuarter to optional purchase confirmation and then BuildQuarterContinue, which retries from
 * BuildQuarter when an error is recovered. Guide mode, target id and expiry time are shared by the
 * guide overloads, Update and OnClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;
using LorvoRiaUtils.Enumerations;

using Log = Drameren.DebugUtils.Log;
using LogLevelWarning = Drameren.DebugUtils.LogLevelWarning;

public class UIBuildingWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// m_FocusQuarterItemId of 0 means no focus; it is reset to 0 after use, so reopening with the
    /// same context object does not scroll again.
    /// </summary>
    public class ContextData
    {
        public Int32    m_CityId;
        public Int32    m_BuildingZoneItemId;
        public int      m_FocusQuarterItemId;
    }
    
    [SerializeField] private UIGrid                 m_quarterGrid;
    [SerializeField] private UIDraggablePanel       m_draggablePanel;
    [SerializeField] private GameObject             m_quarterListItemPrefab;
    [SerializeField] private UIBaseButton           m_closeButton;
    [SerializeField] private UIBaseButton           m_scrollUpButton;
    [SerializeField] private UIBaseButton           m_scrollDownButton;
    [SerializeField] private Transform              m_HeaderGroup;
    [SerializeField] private Transform              m_BottomGroup;
    [SerializeField] private GameObject             m_ScrollBar;

    public List<UIQarterListItem> ListItems { get { return m_Items; }}
    
    protected override void OnOpened(object contextObject)
    {
        var context = contextObject as ContextData;

        var   cityScreen = CityScreenManager.Instance.GetCityByObjectId(context.m_CityId);
        var   zoneItem   = cityScreen.GetBuildingZoneByItemId(context.m_BuildingZoneItemId);
        // Keeps quarters that are not hidden in the shop, whose profile allows building, that
        // belong to this zone and that are in WaitForBuilding state.
        var   quarters   = cityScreen.Quarters.Where(arg => !arg.m_item.m_ShopHide && arg.Profile.m_AvailablForBuild && arg.m_zoneBuildingId == context.m_BuildingZoneItemId && arg.State == QuarterState.WaitForBuilding).ToList();

        // Order comes from the quarter type's default comparison.
        quarters.Sort();

        // A single quarter gets a shorter clip region, moved header and bottom groups and a hidden
        // scroll bar; otherwise the taller clip and zero group offsets are used.
        if (quarters.Count == 1)
        {
            m_quarterGrid.transform.localPosition = Vector3.zero;
            var clip = m_draggablePanel.GetComponent<UIPanel>().clipRange;
            clip.w = 590;
            m_draggablePanel.GetComponent<UIPanel>().clipRange = clip;
            m_HeaderGroup.localPosition = new Vector3(m_HeaderGroup.localPosition.x, -100, m_HeaderGroup.localPosition.z);
            m_BottomGroup.localPosition = new Vector3(m_BottomGroup.localPosition.x, 150, m_BottomGroup.localPosition.z);
            m_ScrollBar.SetActive(false);
        }
        else
        {
            m_quarterGrid.transform.localPosition =
                new Vector3(m_quarterGrid.transform.localPosition.x, 160, m_quarterGrid.transform.localPosition.z);
            var clip = m_draggablePanel.GetComponent<UIPanel>().clipRange;
            clip.w = 798;
            m_draggablePanel.GetComponent<UIPanel>().clipRange = clip;
            m_HeaderGroup.localPosition = Vector3.zero;
            m_BottomGroup.localPosition = Vector3.zero;
        }
        
        m_draggablePanel.ResetPosition();
        
        foreach (var quarter in quarters)
        {
            var listItem = Tools.Instantiate(m_quarterListItemPrefab, m_quarterGrid.gameObject).GetComponent<UIQarterListItem>();

            listItem.Init(quarter);
            listItem.BuildRequestEvent += ListItem_BuildButtonClickEvent;
            m_Items.Add(listItem);
        }

        m_quarterGrid.Reposition();
        // Reset again after Reposition so the panel's position reflects the filled grid.
        m_draggablePanel.ResetPosition();

        
         m_closeButton.OnButtonClick      += CloseButton_ClickEvent;
         m_scrollUpButton.OnButtonClick      += ScrollUpButton_ClickEvent;
         m_scrollDownButton.OnButtonClick      += ScrollDownButton_ClickEvent;


        // Done after the grid is built because ScrollToItem searches m_Items.
        if (context.m_FocusQuarterItemId != 0)
        {
            ScrollToItem(context.m_FocusQuarterItemId);
            context.m_FocusQuarterItemId = 0;
        }
    }

    protected override void OnClosed()
    {
        HideGuideQuarterBuilding();
    }

    public void CloseButton_ClickEvent(object data)
    {
        ActionQueue.CancelActionQueue();
        Close();    
    }

    private void ListItem_BuildButtonClickEvent(UIQarterListItem sender)
    {
        BuildQuarter(sender.Quarter.m_id);
    }
    
    /// <summary>
    /// Looks the quarter up again by id and asks for purchase confirmation only if it costs real
    /// money and confirmation is neither locked nor disabled.
    /// </summary>
    private void BuildQuarter(Int32 quarterId)
    {
        var  quarter =  CityScreenManager.Instance.FindQuarter(quarterId);
        
        Drameren.Pay price = quarter.m_item.GetPrice();
            
        if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled && price.m_RealMoney > 0)
        {
            UiUtility.ShowPurchaseConfirmWindow(()=>{BuildQuarterContinue(quarterId);});
        }
        else
        {
            BuildQuarterContinue(quarterId);
        }
    }

    /// <summary>
    /// On success the window closes. On failure the error goes to GameErrorHandler, and only a
    /// Recovered result restarts from BuildQuarter, so the price confirmation is asked again. Other
    /// results leave the window open.
    /// </summary>
    public void BuildQuarterContinue(Int32 quarterId)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();

        Boolean result = CityScreenManager.Instance.BuildController.StartBuildingQuarter(quarterId, error);

        if (result)
        {
            Close();
        }
        else
        {
            GameErrorHandler.Handle(error.Value, (GameErrorHandleResult handleResult) =>
            {
                if (handleResult == GameErrorHandleResult.Recovered)
                {
                    BuildQuarter(quarterId);
                }
            });
        }
    }

    #region Guide
    private enum GuideMode
    {
        None,
        QuarterBuilding,
    }
    
    /// <summary>
    /// Guide state: the active mode, the targeted quarter item id, and the realtimeSinceStartup
    /// value at which UpdateGuide ends the guide.
    /// </summary>
    private GuideMode m_GuideMode;
    private Int32     m_GuideQuarterItemId;
    private float       m_GuideTimeThreshold;

    /// <summary>
    /// Ignored while a guide is already active. An id of 0 or less guides every item's build
    /// button. The display parameter is in minutes: the default 3 gives an expiry 180 seconds after
    /// now.
    /// </summary>
    public void ShowGuideQuarterBuilding(Int32 quarterItemId)
    {
        if (m_GuideMode == GuideMode.None)
        {
            m_GuideMode = GuideMode.QuarterBuilding;
            m_GuideQuarterItemId = quarterItemId;

            foreach (var item in m_Items)
            {
                if (m_GuideQuarterItemId <= 0 || item.Quarter.m_item.m_itemId == m_GuideQuarterItemId)
                {
                    var guider = item.BuildButton.GetComponent<BaseGuide>();

                    if (guider != null)
                    {                        
                        guider.ShowGuide();
                    }
                }
            }
            
            m_GuideTimeThreshold = Time.realtimeSinceStartup + GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.GuidePointerDisplayDuration, 3f) * 60; // minutes to seconds

            ScrollToItem(m_GuideQuarterItemId);
        }
    }

    /// <summary>
    /// Uses the first id in the list that matches a listed quarter, guides only that one and stops.
    /// If no id matches, nothing changes and the mode stays None.
    /// </summary>
    public void ShowGuideQuarterBuilding(List<Int32> quartersItemId)
    {
        if (m_GuideMode == GuideMode.None)
        {
            foreach (var quarter_item_id in quartersItemId)
            {
                var quarterItemId = quarter_item_id;

                if (m_Items.Any(x => x.Quarter.m_item.m_itemId == quarterItemId))
                {
                    m_GuideMode = GuideMode.QuarterBuilding;
                    m_GuideQuarterItemId = quarterItemId;

                    foreach ( var item in m_Items)
                    {
                        if (m_GuideQuarterItemId <= 0 || item.Quarter.m_item.m_itemId == m_GuideQuarterItemId)
                        {
                            var guider = item.BuildButton.GetComponent<BaseGuide>();

                            if (guider != null)
                            {                        
                                guider.ShowGuide();
                            }
                        }
                    }

                    m_GuideTimeThreshold = Time.realtimeSinceStartup + GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.GuidePointerDisplayDuration, 3f) * 60; // minutes to seconds

                    ScrollToItem(m_GuideQuarterItemId);
                    
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A missing id gives a null item, which the coroutine treats as no scroll.
    /// </summary>
    public void ScrollToItem(int quarterItemId)
    {
        var item = m_Items.FirstOrDefault(i => i.Quarter.m_item.m_itemId == quarterItemId);

        StartCoroutine(ScrollToItemCoroutine(item));
    }
    
    /// <summary>
    /// Waits for the end of the frame so item positions are current. Example: clip height 798,
    /// cellHeight 200, item y -900 gives -798+200+900 = 302, and the grid moves up 302 over 0.5 s.
    /// Item y -300 gives -298, so there is no scroll.
    /// </summary>
    IEnumerator ScrollToItemCoroutine(UIQarterListItem item)
    {
        float scroll_y = 0;
             
        yield return new WaitForEndOfFrame();

        // Calc scroll
        if (item != null)
        {
            scroll_y = -m_draggablePanel.panel.clipRange.w + m_quarterGrid.cellHeight - item.transform.localPosition.y;
        }
        
        if (scroll_y <= 0)
        {
            yield break;
        }
        
        // Move quarters
        var end = m_quarterGrid.transform.localPosition + new Vector3(0, scroll_y, 0);

        m_quarterGrid.SavedDOLocalMove(end, 0.5f);
    }
    
    
    /// <summary>
    /// Acts only while a guide is active, switching the mode back to None and hiding the pointer on
    /// every list item.
    /// </summary>
    public void HideGuideQuarterBuilding()
    {
        if (m_GuideMode == GuideMode.QuarterBuilding)
        {
            m_GuideMode = GuideMode.None;

            foreach (var item in m_Items)
            {
                GUIManager.Instance.m_Pointer.HidePointer(item);
            }
        }
    }

    #endregion
    
    /// <summary>
    /// One entry per quarter created in OnOpened, in grid order; read by the guides, scrolling,
    /// LocateWidget and CallEvent.
    /// </summary>
    private List<UIQarterListItem> m_Items = new List<UIQarterListItem>();
    
    private void ScrollUpButton_ClickEvent (UIBaseControl obj)
    {
        m_draggablePanel.Scroll(1.5f);
    }
    
    private void ScrollDownButton_ClickEvent (UIBaseControl obj)
    {
        m_draggablePanel.Scroll(-1.5f);
    }
    
    /// <summary>
    /// Polled each frame so a guide ends once its time threshold passes.
    /// </summary>
    private void Update()
    {
        UpdateGuide();
    }

    private void UpdateGuide()
    {
        if (m_GuideMode != GuideMode.None)
        {
            if (Time.realtimeSinceStartup >= m_GuideTimeThreshold)
            {
                HideGuideQuarterBuilding();
            }
        }
    }
    
    /// <summary>
    /// Both tags resolve to widgets of the first list item. With no items, or any other tag, the
    /// base lookup is used.
    /// </summary>
    public override GameObject LocateWidget(String tag)
    {
        if (tag == "QUARTER_TYPE_ICON")
        {
            if (m_Items.Count > 0)
            {
                return m_Items[0].QuarterTypeImage.gameObject;
            }
        }
        else if (tag == "QUARTER_INFO_BUTTON")
        {
            if (m_Items.Count > 0)
            {
                return m_Items[0].InfoButton.gameObject;
            }
        }

        return base.LocateWidget(tag);
    }
    
    #region ITestScriptEntity
    
    /// <summary>
    /// For ButtonBuild the target item is found by its quarter item id; if none matches, the method
    /// returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonBuild:
                var item = m_Items.FirstOrDefault(a => a.Quarter.m_item.m_itemId == itemId);
                if (item != null)
                {
                    item.BuildButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }
                break;
        }
        return false;
    }
    
    #endregion
}

/*
 * Shows the depot window, where six section checkboxes (train, water, air, wagon, administrator,
 * recipe ingredients) choose which list the two grid widgets display. OnOpened subscribes to the
 * checkboxes and to transport manager events, reads the starting section from an optional Context,
 * then starts the OnStart coroutine. OnStart waits two frames, applies the section, optionally
 * highlights an engine and only then sets ReadyFlag. Transport events only mark the window dirty,
 * and the grids are refreshed on the next focus. Refresh shows or hides the amount block for the
 * current section and passes the section to both grids.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDepoWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private GameObject m_BlockInput;

    [SerializeField]
    private UILabel m_AmountLabel;

    [SerializeField]
    private GameObject m_BottomHideObject;

    [SerializeField]
    private UICheckbox m_DepotCheckBox;

    [SerializeField]
    private UICheckbox m_DocksCheckBox;

    [SerializeField]
    private UICheckbox m_HangarCheckBox;

    [SerializeField]
    private UICheckbox m_WagonsCheckBox;

    [SerializeField]
    private UICheckbox m_ManagersCheckBox;

    [SerializeField]
    private UICheckbox m_RecipeIngredientsCheckBox;

    [SerializeField]
    private UIDepoWindowSoloWidget m_UIDepoWindowSoloGrid;

    [SerializeField]
    private UIDepoWindowSlicedWidget m_UIDepoWindowSlicedGrid;

    /// <summary>
    /// Train is used when no Context is supplied. Otherwise the field keeps whatever section was
    /// last selected, because it is not reset on open.
    /// </summary>
    private DepoSection m_InventorySection = DepoSection.Train;

    public DepoSection InventorySection
    {
        get
        {
            return this.m_InventorySection;
        }
    }

    /// <summary>
    /// Stays false until OnStart has applied the section and any engine highlight after its
    /// two-frame wait.
    /// </summary>
    public bool ReadyFlag { get; private set; }

    /// <summary>
    /// Set by every transport event handler below and cleared in OnFocused, so changes that happen
    /// while the window is unfocused cause one refresh when focus returns.
    /// </summary>
    private bool m_NeedRefreshOnFocus = false;

    protected override void OnFocused()
    {
        base.OnFocused();
        // Only the grid that shows the current section is refreshed: Wagon uses the solo grid, and
        // Air, Train and Water use the sliced grid. For Administrator and RecipeIngredients
        // nothing is refreshed, but the flag is still cleared.
        if (this.m_NeedRefreshOnFocus)
        {
            if (this.m_InventorySection == DepoSection.Wagon)
            {
                this.m_UIDepoWindowSoloGrid.Refresh(false);
            }
            if (this.m_InventorySection == DepoSection.Air || this.m_InventorySection == DepoSection.Train || this.m_InventorySection == DepoSection.Water)
            {
                this.m_UIDepoWindowSlicedGrid.Refresh(false);
            }
            this.m_NeedRefreshOnFocus = false;
        }
    }

    /// <summary>
    /// Kept so that OnStart, which runs frames later, can still read the engine to highlight and
    /// which button to point at.
    /// </summary>
    private UIDepoWindow.Context m_DepoWindowContext = null;

    protected override void OnOpened(object context)
    {
        this.m_DepotCheckBox.OnCheckboxClick += this.HandleOnDepotCheckboxClick;
        this.m_DocksCheckBox.OnCheckboxClick += this.HandleOnDocksCheckboxClick;
        this.m_HangarCheckBox.OnCheckboxClick += this.HandleOnHangarCheckboxClick;
        this.m_WagonsCheckBox.OnCheckboxClick += this.HandleOnWagonsCheckboxClick;
        this.m_ManagersCheckBox.OnCheckboxClick += this.HandleOnManagersCheckboxClick;
        this.m_RecipeIngredientsCheckBox.OnCheckboxClick += this.HandleOnRecipeIngredientsCheckboxClick;

        // The transport subscriptions made here are removed again in OnClosed, which uses the same
        // null guard.
        var transportManager = TransportManager.Instance;
        if (transportManager != null)
        {
            transportManager.OnEngineRegister += this.EngineUpdateHandler;
            transportManager.OnEngineUnregister += this.EngineUpdateHandler;

            transportManager.OnWagonRegister += this.WagonsUpdateHandler;
            transportManager.OnWagonUnregister += this.WagonsUpdateHandler;

            transportManager.OnEngineRepairStarted += this.EngineRepairStartedHandler;
            transportManager.RepairFinished += this.RepairFinishedHandler;
            transportManager.OnWagonRepairStateChange += this.WagonRepairStateChangeHandler;
            transportManager.HealController.HealEvent += this.TransportHealController_HealEvent;
        }

        this.m_UIDepoWindowSlicedGrid.SetWindow(this);
        this.m_UIDepoWindowSlicedGrid.OnNeedBlockInput += this.NeedBlockInput;
        this.m_CloseButton.OnButtonClick += this.OnButtonCloseClicked;
        // The `as` cast yields null for any other object type, and then the section keeps its
        // current value.
        this.m_DepoWindowContext = context as UIDepoWindow.Context;
        if (this.m_DepoWindowContext != null)
        {
            this.m_InventorySection = this.m_DepoWindowContext.m_DepoSection;
        }
        // All checkboxes are cleared here, and only the one for the chosen section is checked two
        // frames later in SetNewInventorySection.
        this.m_DepotCheckBox.isChecked = false;
        this.m_DocksCheckBox.isChecked = false;
        this.m_HangarCheckBox.isChecked = false;
        this.m_WagonsCheckBox.isChecked = false;
        this.m_ManagersCheckBox.isChecked = false;
        this.m_RecipeIngredientsCheckBox.isChecked = false;
        StartCoroutine(this.OnStart());
    }

    private IEnumerator OnStart()
    {
        // The section and highlight are applied only after two frame ends, so anything waiting on
        // ReadyFlag sees it true only after that.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        this.SetNewInventorySection(this.m_InventorySection);
        if (m_DepoWindowContext != null && m_DepoWindowContext.m_HiglitedEngine != null)
        {
            // m_HigliteInfoButton chooses the pointer target: true points at the info button and
            // false at the main button.
            this.HiglightEngineById(m_DepoWindowContext.m_HiglitedEngine.Id, m_DepoWindowContext.m_HigliteInfoButton);
        }
        this.ReadyFlag = true;
    }

    /// <summary>
    /// This and the following handlers ignore their arguments and only mark the window dirty.
    /// Nothing is redrawn until OnFocused runs.
    /// </summary>
    private void WagonRepairStateChangeHandler(IRepairableItem arg1, RepairState arg2)
    {
        this.m_NeedRefreshOnFocus = true;
    }

    private void RepairFinishedHandler(IRepairableItem obj)
    {
        this.m_NeedRefreshOnFocus = true;
    }

    private void EngineRepairStartedHandler(TransportEngine obj)
    {
        this.m_NeedRefreshOnFocus = true;
    }

    private void WagonsUpdateHandler(TransportWagon obj)
    {
        this.m_NeedRefreshOnFocus = true;
    }

    private void EngineUpdateHandler(TransportEngine obj)
    {
        this.m_NeedRefreshOnFocus = true;
    }

    private void TransportHealController_HealEvent(TransportHealController sender, object repairedObejct)
    {
        this.m_NeedRefreshOnFocus = true;
    }

    /// <summary>
    /// Checks the matching checkbox and then calls Refresh itself, so the grids update without
    /// depending on a checkbox click. A value outside the six cases checks no box, but Refresh
    /// still runs.
    /// </summary>
    public void SetNewInventorySection(DepoSection section)
    {
        this.m_InventorySection = section;
        switch (this.m_InventorySection)
        {
            case DepoSection.Train:
                this.m_DepotCheckBox.isChecked = true;
                break;
            case DepoSection.Water:
                this.m_DocksCheckBox.isChecked = true;
                break;
            case DepoSection.Air:
                this.m_HangarCheckBox.isChecked = true;
                break;
            case DepoSection.Wagon:
                this.m_WagonsCheckBox.isChecked = true;
                break;
            case DepoSection.Administrator:
                this.m_ManagersCheckBox.isChecked = true;
                break;
            case DepoSection.RecipeIngredients:
                this.m_RecipeIngredientsCheckBox.isChecked = true;
                break;
        }
        this.Refresh();
    }

    /// <summary>
    /// FirstOrDefault takes only the first id, and on an empty list it gives 0, so a slot whose
    /// engine id is 0 is looked up.
    /// </summary>
    public void HiglightEngineInfoButton(List<int> ids)
    {
        this.HiglightEngineById(ids.FirstOrDefault(), true);
    }

    public void HiglightEngineMainButton(List<int> ids)
    {
        this.HiglightEngineById(ids.FirstOrDefault(), false);
    }

    public void HiglightEngineById(int id, bool higlightInfoButton)
    {
        // The main button is highlighted exactly when the info button is not, and the scroll is
        // never instant here.
        this.m_UIDepoWindowSlicedGrid.MoveToSlotWithEngineId(id, !higlightInfoButton, higlightInfoButton, false);
    }

    /// <summary>
    /// Scrolls to the slot without highlighting either button. With instant true, the slot is
    /// reached without waits or a tween.
    /// </summary>
    public void MoveToItemWithId(int id, bool instant = false)
    {
        this.m_UIDepoWindowSlicedGrid.MoveToSlotWithEngineId(id, false, false, instant);
    }

    /// <summary>
    /// Does nothing when the sliced grid has no slot for this engine id.
    /// </summary>
    public void ClickOnSlotForExchangeById(int id)
    {
        UIDepoWindowSlot slot = this.GetSlotByEngineId(id);
        if (slot != null)
        {
            this.m_UIDepoWindowSlicedGrid.SlotExploitChange(slot);
        }
    }

    /// <summary>
    /// Looks in the inventory item first and in the repairable item only when there is none.
    /// Returns null when there is no slot, neither item exists, or no view is found under it.
    /// </summary>
    public UIItemPanelView GetViewByEngineId(int id)
    {
        UIDepoWindowSlot slot = this.GetSlotByEngineId(id);
        if (slot == null)
        {
            return null;
        }

        UIItemPanelView view = null;
        if (slot.m_UIInventoryItem != null)
        {
            view = slot.m_UIInventoryItem.gameObject.GetComponentInChildren<UIItemPanelView>();
        }
        else if (slot.m_UIRepairableItem != null)
        {
            view = slot.m_UIRepairableItem.gameObject.GetComponentInChildren<UIItemPanelView>();
        }
        return view;
    }

    private void OnButtonCloseClicked(object data)
    {
        // Removes the pointer this window owns before it closes.
        GUIManager.Instance.m_Pointer.HidePointer(this);
        this.Close();
    }

    private void NeedBlockInput(bool block)
    {
        // Inverts the flag: a grid request to block input turns this window's input off.
        this.SetInputActive(!block);
    }

    public UIDepoWindowSlot GetSlotByEngineId(int id)
    {
        return this.m_UIDepoWindowSlicedGrid.GetSlotByEngineID(id);
    }

    /// <summary>
    /// This and the other checkbox handlers act only when a box becomes checked. Unchecking does
    /// nothing, so the section changes only when another box is checked.
    /// </summary>
    private void HandleOnRecipeIngredientsCheckboxClick(UICheckbox sender, bool state)
    {
        if(state)
        {
            m_InventorySection = DepoSection.RecipeIngredients;
            Refresh();
        }
    }

    private void HandleOnManagersCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_InventorySection = DepoSection.Administrator;
            Refresh();
        }
    }

    private void HandleOnWagonsCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_InventorySection = DepoSection.Wagon;
            Refresh();
        }
    }

    private void HandleOnHangarCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_InventorySection = DepoSection.Air;
            Refresh();
        }
    }

    private void HandleOnDocksCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_InventorySection = DepoSection.Water;
            Refresh();
        }
    }

    private void HandleOnDepotCheckboxClick(UICheckbox arg1, bool state)
    {
        if (state)
        {
            m_InventorySection = DepoSection.Train;
            Refresh();
        }
    }

    /// <summary>
    /// Train, Water and Air show the amount block and the bottom object. Wagon, Administrator and
    /// RecipeIngredients hide both. Any other value leaves them as they were.
    /// </summary>
    private void Refresh()
    {
        switch (m_InventorySection)
        {
            case DepoSection.Train:
                {
                    // The label's parent is toggled, so the whole container around the amount is
                    // shown or hidden, not only the text.
                    this.m_AmountLabel.gameObject.transform.parent.gameObject.SetActive(true);
                    m_BottomHideObject.SetActive(true);
                }
                break;
            case DepoSection.Water:
                {
                    this.m_AmountLabel.gameObject.transform.parent.gameObject.SetActive(true);
                    m_BottomHideObject.SetActive(true);
                }
                break;
            case DepoSection.Air:
                {
                    this.m_AmountLabel.gameObject.transform.parent.gameObject.SetActive(true);
                    m_BottomHideObject.SetActive(true);
                }
                break;
            case DepoSection.Wagon:
                {
                    this.m_AmountLabel.gameObject.transform.parent.gameObject.SetActive(false);
                    m_BottomHideObject.SetActive(false);
                }
                break;
            case DepoSection.Administrator:
                {
                    this.m_AmountLabel.gameObject.transform.parent.gameObject.SetActive(false);
                    m_BottomHideObject.SetActive(false);
                }
                break;
            case DepoSection.RecipeIngredients:
                {
                    this.m_AmountLabel.gameObject.transform.parent.gameObject.SetActive(false);
                    m_BottomHideObject.SetActive(false);
                }
                break;
        }

        // Both grids receive the section every time, whichever one displays it.
        m_UIDepoWindowSoloGrid.SetDepoSection(m_InventorySection);
        m_UIDepoWindowSlicedGrid.SetDepoSection(m_InventorySection);
    }

    /// <summary>
    /// Removes exactly the transport manager subscriptions added in OnOpened.
    /// </summary>
    protected override void OnClosed()
    {
        base.OnClosed();
        var transportManager = TransportManager.Instance;
        if (transportManager != null)
        {
            transportManager.OnEngineRegister -= this.EngineUpdateHandler;
            transportManager.OnEngineUnregister -= this.EngineUpdateHandler;

            transportManager.OnWagonRegister -= this.WagonsUpdateHandler;
            transportManager.OnWagonUnregister -= this.WagonsUpdateHandler;

            transportManager.OnEngineRepairStarted -= this.EngineRepairStartedHandler;
            transportManager.RepairFinished -= this.RepairFinishedHandler;
            transportManager.OnWagonRepairStateChange -= this.WagonRepairStateChangeHandler;
            transportManager.HealController.HealEvent -= this.TransportHealController_HealEvent;
        }
    }

    /// <summary>
    /// Handles no test events and returns false for every component and event id.
    /// </summary>
    bool ITestScriptEntity.CallEvent(ComponentId componentId, UIEventId eventIdentifier, int componentContextId)
    {
        return false;
    }

    /// <summary>
    /// Passed as the context when the window opens. m_DepoSection is the starting section,
    /// m_HiglitedEngine is an optional engine to scroll to, and m_HigliteInfoButton chooses which
    /// of its buttons gets the pointer.
    /// </summary>
    public sealed class Context
    {
        public DepoSection m_DepoSection;
        public TransportEngine m_HiglitedEngine;
        public bool m_HigliteInfoButton;
    }

}

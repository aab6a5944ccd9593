/*
 * Offers to finish a contract's timer early for gold. OnOpened takes the Contract as its context,
 * subscribes the buttons and the contract's OnCloseRapidWindow, and fills in the price, reward
 * picture and caption. Update then refreshes the timer every frame. The start button calls Rapid
 * and closes the window only when Rapid returns true, and the contract can close the window itself
 * through ForceCloseWindow. The tutorial methods let scripts point at the start button and press
 * it.
 */
using System.Linq;
using UnityEngine;

public class UIRapidCollectionTransportWindow : UIBaseWindow, ITestScriptEntity
{
    #region Serialized_Properties

    [SerializeField] private UIBaseButton m_CloseButton = null;
    [SerializeField] private UIBaseButton m_StartButton = null;

    [SerializeField] private UITimer m_Timer = null;
    [SerializeField] private UITexturePlus m_Texture = null;

    [SerializeField] private UILabel m_WindowCaption = null;
    [SerializeField] private UILabel m_WindowLabel = null;
    [SerializeField] private UILabel m_ButtonText = null;

    #endregion Serialized_Properties

    #region Public_Variables

    public Contract m_Contract = null;

    #endregion Public_Variables

    #region UIBaseWindow_Methods

    protected override void OnOpened(object context)
    {
        m_Contract = context as Contract;

        m_CloseButton.OnButtonClick += OnCloseButtonClick;
        m_StartButton.OnButtonClick += OnBuildButtonClick;
        m_Contract.OnCloseRapidWindow += ForceCloseWindow;

        // тексты, попавшие в перевод

        m_WindowLabel.text = LocMan.GetStr("airship_hangar_window_time_needed");
        // The button shows only the gold part of RapidPrice.
        m_ButtonText.text = LocMan.GetStrFormat("speedup_button", m_Contract.RapidPrice.m_RealMoney.ToString());

        if (m_Contract.ItemData.m_rewardItems.Length > 0)
        {
            // The picture and caption come from the first reward item only. Its id is padded to
            // six digits, so 42 becomes 000042 in the texture path.
            m_Texture.TextureName = "Textures/Dynamic/" + m_Contract.ItemData.m_rewardItems[0].m_ItemId.ToString("D6");

            BaseItem item = PrefabData<ItemManager>.Instance.GetItem(m_Contract.ItemData.m_rewardItems[0].m_ItemId);
            if (item != null)
            {
                // When the item is not found, the caption keeps its previous text.
                m_WindowCaption.text = LocMan.GetStr(item.m_itemNameKey);
            }
        }

        m_Timer.UpdateTime(m_Contract.Timer);
    }

    protected override void OnClosed()
    {
        m_Contract.OnCloseRapidWindow -= ForceCloseWindow;
    }

    /// <summary>
    /// Runs every frame while the window is active, so the countdown stays current.
    /// </summary>
    private void Update()
    {
        m_Timer.UpdateTime(m_Contract.Timer);
    }
    #endregion UIBaseWindow_Methods

    #region Private_Methods

    #region UIControlCallbacks

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        ActionQueue.CancelActionQueue();
        Close();
    }

    private void ForceCloseWindow()
    {
        // Unsubscribed here as well as in OnClosed, because the contract raises this event itself.
        m_Contract.OnCloseRapidWindow -= ForceCloseWindow;
        Close();
    }

    private void OnBuildButtonClick(UIBaseControl obj)
    {
        // If Rapid returns false, the window stays open.
        if (m_Contract.Rapid())
        {
            Close();
        }
    }

    #endregion UIControlCallbacks

    #endregion Private_Methods

    #region Tutorial

    /// <summary>
    /// Показ гида при открытии окна
    /// </summary>
    public void ShowRapidGuide(int[] SendedIDs)
    {
        // Проверяем, разрешено ли открытие окошка 
        if (!SendedIDs.Contains(m_Contract.ItemData.m_itemId) && !SendedIDs.Contains(m_Contract.Id))
        {
            // When neither the contract item's id nor the contract id is in SendedIDs, the queue
            // is cancelled instead of showing the guide.
            ActionQueue.CancelActionQueue();
            return;
        }

        // Ищем гида
        BaseGuide guide = m_StartButton.GetComponent<BaseGuide>();
        if(guide != null)
            guide.ShowGuide();
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only the speed-up button responds; the event id's string value is sent to it as a Unity
        // message.
        if (componentIdentifier == ComponentId.ButtonSpeedUp)
        {
            m_StartButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }

    #endregion Tutorial
}

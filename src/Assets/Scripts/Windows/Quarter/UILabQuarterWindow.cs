using UnityEngine;

// The lab quarter: its mode (regular, startup or premium) with the time the mode has left, and the button
// that buys the premium mode.
public class UILabQuarterWindow : UIBaseWindow
{
    public class ContextData : WindowContext
    {
        public LabQuarterLogic m_Quarter;

        public override bool IsValid()
        {
            return m_Quarter != null;
        }
    }

    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UIBaseButton m_PremiumButton;
    [SerializeField] private UIWindowCaption m_WindowCaption;
    [SerializeField] private UILabel m_ModeLabel;
    [SerializeField] private UILabel m_TimeLabel;
    [SerializeField] private UIGridPlus m_PremiumPriceList;

    public LabQuarterLogic Quarter { get; private set; }

    protected override void OnOpened(object context)
    {
        Quarter = ((ContextData)context).m_Quarter;
        m_CloseButton.OnButtonClick += OnCloseButtonClick;
        m_PremiumButton.OnButtonClick += OnPremiumButtonClick;
        if (m_WindowCaption != null)
        {
            m_WindowCaption.text = LocMan.GetStr(Quarter.m_item.m_itemNameKey);
        }
        Refresh();
    }

    protected override void OnClosed()
    {
        m_CloseButton.OnButtonClick -= OnCloseButtonClick;
        m_PremiumButton.OnButtonClick -= OnPremiumButtonClick;
    }

    private void Update()
    {
        if (Quarter != null && m_TimeLabel != null)
        {
            m_TimeLabel.text = Quarter.CurrentMode == LabQuarterLogicMode.Regular ? string.Empty : Drameren.Tools.GetHHMMSStime(Quarter.CurrentModeRemainingTime);
        }
    }

    private void Refresh()
    {
        if (m_ModeLabel != null)
        {
            m_ModeLabel.text = LocMan.GetStr("lab_quarter_mode_" + Quarter.CurrentMode.ToString().ToLowerInvariant());
        }
        if (m_PremiumPriceList != null)
        {
            UIResourceList.Fill(m_PremiumPriceList.gameObject, Quarter.GetActivatePremiumModePay(), true);
            m_PremiumPriceList.repositionNow = true;
        }
        m_PremiumButton.Locked = Quarter.CurrentMode == LabQuarterLogicMode.Premium;
        Update();
    }

    private void OnPremiumButtonClick(UIBaseControl sender)
    {
        OptionalOut<GameError> error = new OptionalOut<GameError>();
        if (!Quarter.ActivatePremiumMode(error))
        {
            GameErrorHandler.Handle(error.Value, null);
        }
        Refresh();
    }

    private void OnCloseButtonClick(UIBaseControl sender)
    {
        Close();
    }
}

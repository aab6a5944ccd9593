/*
 * Shows the defeat screen for a finished location. It resolves its context either directly or by
 * parsing the string carried by an assured-window context. It then fills the opponent character,
 * the score labels and the defeat message from the location's item data. The close button reports
 * the assured view, if there is one, and closes the window. On close, the default location is
 * loaded if the player is still inside the defeated one; if no context can be resolved, the window
 * closes itself at once.
 */
using UnityEngine;

public class UILocationDefeatWindow : UIBaseWindow
{
    [SerializeField] private Transform m_CharacterContainer;
    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UILabel m_CharacterLabel;
    [SerializeField] private UILabel m_MessageLabel;
    [SerializeField] private GameObject m_ResultsPanel;
    
    /// <summary>
    /// Resolved in OnOpened and read again in OnClosed to decide whether to leave the location.
    /// </summary>
    private LocationCompletedWindowContext m_Context;
    [SerializeField] private UILabel m_PlayerScoreLabel;
    [SerializeField] private UILabel m_OpponentScoreLabel;
    [SerializeField] private UILabel m_OpponentNameLabel;

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        // Two context shapes are accepted: a ready LocationCompletedWindowContext, or an
        // AssuredWindowContext whose string is parsed into one.
        if (baseContext is LocationCompletedWindowContext)
        {
            m_Context = baseContext as LocationCompletedWindowContext;
        }
        else
        {
            if (baseContext is AssuredWindowContext)
            {
                var contextString = (baseContext as AssuredWindowContext).m_ContextString;
                LocationCompletedWindowContext.TryParseContextString(contextString, out m_Context);
            }
        }

        // Reached both for unsupported context types and for a string that fails to parse.
        if (m_Context == null)
        {
            Close();
            return;
        }

        var location = LocationManager.Instance.FindLocation(m_Context.m_LocationItemId);

        // Only the two opponent-resource condition types show scores; every other type hides the
        // results panel instead.
        if (location.Item.m_ConditionType == LocationVictoryConditionType.ResourceAmountFasterThanOpponent ||
            location.Item.m_ConditionType == LocationVictoryConditionType.ResourceAmountGreaterThanOpponent)
        {
            // This branches on the runtime type of the location's condition object, not on the
            // item's enum; if neither type matches, both score labels keep their previous text.
            if (location.VictoryCondition is LocationVictoryConditionResourceAmountFaster)
            {
                // The "faster" race shows progress toward a shared target, e.g. player 120 and
                // target 200 gives "120 / 200".
                m_PlayerScoreLabel.text = string.Format("{0} / {1}", m_Context.m_VictoryConditionInfo.m_PlayerResourceAmount,
                    m_Context.m_VictoryConditionInfo.m_TargetResourceAmount);
                m_OpponentScoreLabel.text = string.Format("{0} / {1}", m_Context.m_VictoryConditionInfo.m_OpponentResourceAmount,
                    m_Context.m_VictoryConditionInfo.m_TargetResourceAmount);
            }
            else if (location.VictoryCondition is LocationVictoryConditionResourceAmountGreater)
            {
                // The "greater" comparison has no target, so only the raw amounts are shown.
                m_PlayerScoreLabel.text = m_Context.m_VictoryConditionInfo.m_PlayerResourceAmount.ToString();
                m_OpponentScoreLabel.text = m_Context.m_VictoryConditionInfo.m_OpponentResourceAmount.ToString();
            }
        }
        else
        {
            // Keeps x and z and moves the message to y = 80, taking the space of the hidden
            // results panel.
            m_MessageLabel.transform.localPosition = new Vector3(m_MessageLabel.transform.localPosition.x, 80.0f,
                m_MessageLabel.transform.localPosition.z);
            m_ResultsPanel.SetActive(false);
        }

        // The as-cast yields null for items that are not a CharacterItem, which skips the names
        // and the portrait.
        var character = PrefabData<ItemManager>.Instance.GetItem(location.Item.m_CharacterItemId)as CharacterItem;

        if (character != null)
        {
            m_OpponentNameLabel.text = LocMan.GetStr(character.m_itemNameKey);
            m_CharacterLabel.text = LocMan.GetStr(character.m_itemNameKey);
            CharacterUtility.CreateCharacterHalf(m_CharacterContainer, character.m_itemId);
        }


        m_MessageLabel.text = LocMan.GetStr(location.Item.m_DefeatMessageKey);

        m_CloseButton.OnButtonClick +=OnCloseButtonClicked;
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // Loads the default location only when the current location is the defeated one and is not
        // already the default.
        if (m_Context != null && GameManager.LocationItemId == m_Context.m_LocationItemId && GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        // Reporting happens only on this button path; closing the window any other way reports
        // nothing.
        ReportAssuredWindowView();

        Close();
    }
    
    private void ReportAssuredWindowView()
    {
        // Only an assured context carries a request id, so a direct context reports nothing.
        if (WindowContext is AssuredWindowContext)
        {
            var windowRequestId = (WindowContext as AssuredWindowContext).m_AssuredWindowRequestId;
            WindowsManager.Instance.ReportAssuredWindowView(windowRequestId);
        }
    }
}

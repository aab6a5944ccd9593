/*
 * Shows a notice that another user accepted a mine help request, with that user's picture and
 * name, and offers only a button that guides the player to the mine. The message starts with a
 * blank name, and RequestUserCallback refills it once FacebookManager returns the user. Pressing
 * the answer button dismisses the notice, closes all windows and hands ShowGuide to
 * DelayedActionController. ShowGuide queues a highlight of the global map button when a city
 * screen exists, then a highlight of the mine itself.
 */
using UI;
using UnityEngine;

public class UIOutcomeMineRequestNotice : UIGameNoticeItem
{
    [SerializeField]
    private UIAsyncImage m_UserImage;
    
    private AcceptedOutcomeMineHelpRequest m_Request;

    public void Init(AcceptedOutcomeMineHelpRequest request)
    {
        m_Request = request;

        m_MessageLabel.text = LocMan.GetStrFormat("accept_mine_admin_text", string.Empty);
        FacebookManager.Instance.GetUser(m_Request.FacebookUserId, RequestUserCallback);
        PlayerPictureExtension.DisplayPlayerPicture(m_UserImage, request.FacebookUserId, (string)null);

        m_AcceptLabel.text = string.Empty;
        m_RejectLabel.text = LocMan.GetStr("decline_button_label");
        m_AnswerLabel.text = LocMan.GetStr("find_reputation");

        m_AcceptButton.gameObject.SetActive(false);
        m_RejectButton.gameObject.SetActive(false);
        m_AnswerButton.gameObject.SetActive(true);
    }

    protected override void OnAcceptButtonClicked(UIBaseControl sender)
    {
    }

    protected override void OnRejectButtonClicked(UIBaseControl sender)
    {
    }

    protected override void OnAnswerButtonClicked(UIBaseControl sender)
    {
        InvokeDismiss();
        WindowsManager.Instance.CloseAllWindows();
        // ShowGuide is handed to DelayedActionController instead of being called directly, after
        // all windows have been closed.
        DelayedActionController.Instance.SetDelayedAction(() => { ShowGuide(); });
    }

    private void ShowGuide()
    {
        MineLogic mine = MineManager.Instance.GetMine(m_Request.MineId);
        // If the mine id no longer resolves, no guide is shown and any existing guides are left
        // untouched.
        if (mine != null)
        {
            // Existing pointer guides are cleared first, so only the highlights from this queue
            // remain.
            GUIManager.Instance.m_Pointer.RemoveAllGuide();

            ActionQueue actionQueue = ActionQueue.CreateActionQueue();

            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                ActionHighlightGuiButton showButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                showButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                actionQueue.AddAction(showButton);
            }

            ActionHighlightMines highlightAction = BaseAction.CreateAction<ActionHighlightMines>();
            highlightAction.m_Mines = new[] { mine };

            actionQueue.AddAction(highlightAction);
            actionQueue.StartQueue();
        }
    }

    private void RequestUserCallback(FacebookUser user)
    {
        if (user != null && !string.IsNullOrEmpty(user.Name))
        {
            m_MessageLabel.text = LocMan.GetStrFormat("accept_mine_admin_text", user.Name);
        }
    }
}

/*
 * Shows a notice asking the player to help with another user's mine income. Init builds the
 * message from the requester's name and the mine's localized name, loads the requester's picture,
 * and shows the help and decline buttons. Either of those buttons passes the request id to
 * FacebookMineAdminManager, hides all three buttons and dismisses the notice. The answer button
 * has no action here. Init must run before any click, because the handlers read m_Request.
 */
using Extensions;
using UI;
using UnityEngine;

public class UIIncomeMineRequestNotice : UIGameNoticeItem
{
    [SerializeField]
    private UIAsyncImage m_UserImage;

    private IncomeMineHelpRequest m_Request;

    public void Init(IncomeMineHelpRequest request)
    {
        m_Request = request;
        MineLogic mine = MineManager.Instance.GetMine(m_Request.MineId);
        // An unknown mine id gives an empty name instead of failing, so the message still formats
        // with the mine left blank.
        string mineName = mine != null ? LocMan.GetStr(mine.NameLocalizationKey) : string.Empty;
        m_MessageLabel.text = LocMan.GetStrFormat("request_mine_admin_text", m_Request.FacebookUserName, mineName);
        PlayerPictureExtension.DisplayPlayerPicture(m_UserImage, request.FacebookUserId, (string)null);

        m_AcceptLabel.text = LocMan.GetStr("help_button_label");
        m_RejectLabel.text = LocMan.GetStr("decline_button_label");
        m_AnswerLabel.text = string.Empty;

        m_AcceptButton.gameObject.SetActive(true);
        m_RejectButton.gameObject.SetActive(true);
        m_AnswerButton.gameObject.SetActive(false);
    }

    protected override void OnAcceptButtonClicked(UIBaseControl sender)
    {
        FacebookMineAdminManager.Instance.AcceptIncomeRequest(m_Request.FacebookRequestId);
        
        m_AcceptButton.gameObject.SetActive(false);
        m_RejectButton.gameObject.SetActive(false);
        m_AnswerButton.gameObject.SetActive(false);

        InvokeDismiss();
    }

    protected override void OnRejectButtonClicked(UIBaseControl sender)
    {
        FacebookMineAdminManager.Instance.RejectIncomeRequest(m_Request.FacebookRequestId);

        m_AcceptButton.gameObject.SetActive(false);
        m_RejectButton.gameObject.SetActive(false);
        m_AnswerButton.gameObject.SetActive(false);

        InvokeDismiss();
    }

    protected override void OnAnswerButtonClicked(UIBaseControl sender)
    {
    }
}

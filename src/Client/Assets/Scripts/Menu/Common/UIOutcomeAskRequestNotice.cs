/*
 * Shows a notice for an accepted gift-ask request and lets the player accept it, decline it, or
 * send a gift back. Init shows the message with a blank name first, asks FacebookManager for the
 * user, and RequestUserCallback fills in the name when the user arrives. Accepting does not
 * dismiss the notice: it swaps the accept and decline buttons for the answer button so a gift can
 * be returned. Declining or sending dismisses the notice.
 */
using Extensions;
using UI;
using UnityEngine;

public class UIOutcomeAskRequestNotice : UIGameNoticeItem
{
    private AcceptedOutcomeAskRequest m_Request;

    public void Init(AcceptedOutcomeAskRequest request)
    {
        m_Request = request;

        // The name stays blank until RequestUserCallback receives a user with a non-empty name. If
        // none arrives, the text stays as set here.
        m_MessageLabel.text = LocMan.GetStrFormat("request_recieve_gift_text", string.Empty);
        FacebookManager.Instance.GetUser(m_Request.FacebookUserId, RequestUserCallback);
        
        m_AcceptLabel.text = LocMan.GetStr("accept_gift_request");
        m_RejectLabel.text = LocMan.GetStr("decline_button_label");
        m_AnswerLabel.text = LocMan.GetStr("send_gift_in_return");

        m_AcceptButton.gameObject.SetActive(true);
        m_RejectButton.gameObject.SetActive(true);
        m_AnswerButton.gameObject.SetActive(false);
    }

    protected override void OnAcceptButtonClicked(UIBaseControl sender)
    {
        // If CanAcceptGiftFrom refuses, nothing is sent and the buttons keep their current state.
        if (GiftManager.Instance.CanAcceptGiftFrom(m_Request.FacebookUserId, true))
        {
            
            GiftManager.Instance.AcceptOutcomeAskRequest(m_Request.Id);

            m_AcceptButton.gameObject.SetActive(false);
            m_RejectButton.gameObject.SetActive(false);
            m_AnswerButton.gameObject.SetActive(true);
        }
    }

    protected override void OnRejectButtonClicked(UIBaseControl sender)
    {
        GiftManager.Instance.RejectOutcomeAskRequest(m_Request.Id);

        m_AcceptButton.gameObject.SetActive(false);
        m_RejectButton.gameObject.SetActive(false);
        m_AnswerButton.gameObject.SetActive(false);
        
        InvokeDismiss();
    }

    protected override void OnAnswerButtonClicked(UIBaseControl sender)
    {
        // Sending has the same kind of guard: a refusal leaves the answer button visible so the
        // player can try again.
        if (GiftManager.Instance.CanSendGiftTo(m_Request.FacebookUserId, true))
        {
            string[] userIds = { m_Request.FacebookUserId };
            GiftManager.Instance.SendGiftRequest(userIds);

            m_AcceptButton.gameObject.SetActive(false);
            m_RejectButton.gameObject.SetActive(false);
            m_AnswerButton.gameObject.SetActive(false);

            InvokeDismiss();
        }
    }

    private void RequestUserCallback(FacebookUser user)
    {
        if (user != null && !string.IsNullOrEmpty(user.Name))
        {
            m_MessageLabel.text = LocMan.GetStrFormat("request_recieve_gift_text", user.Name);
        }
    }
}

/*
 * Badge that counts pending social requests from the Facebook mine admin and gift managers. It
 * refreshes on either manager's Change event and opens the game notice window when clicked.
 */
using UnityEngine;

public class UIFriendRequestMarker : MonoBehaviour
{
    public UILabel m_RequestAmountLabel;

    private void Start()
    {
        FacebookMineAdminManager.Instance.Change += RefreshCounter;
        GiftManager.Instance.Change += RefreshCounter;

        RefreshCounter();
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            FacebookMineAdminManager.Instance.Change -= RefreshCounter;
            GiftManager.Instance.Change -= RefreshCounter;
        }
    }

    private void RefreshCounter()
    {
        // Sum of six pending lists. For example, 3 income requests and 8 gift requests give 11,
        // which is shown as 9+.
        int amount =
            FacebookMineAdminManager.Instance.IncomeRequests.Count +
            FacebookMineAdminManager.Instance.AcceptedOutcomeRequests.Count +
            GiftManager.Instance.IncomeAskRequests.Count +
            GiftManager.Instance.IncomeGiftRequests.Count +
            GiftManager.Instance.AcceptedOutcomeAskRequests.Count +
            GiftManager.Instance.GetAnswerGiftReceivers().Count;

        if (amount > 0)
        {
            if (amount > 9)
            {
                m_RequestAmountLabel.text = "9+";
            }
            else
            {
                m_RequestAmountLabel.text = amount.ToString();
            }
            gameObject.SetActive(true);
        }
        else
        {
            // The badge stays subscribed while hidden, so a later Change event can show it again.
            gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        WindowsManager.Instance.OpenWindow
        (
            "UIGameNoticeWindow",
            null,
            true,
            false
        );
    }
}

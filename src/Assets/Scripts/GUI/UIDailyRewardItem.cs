/*
 * Fills one daily-reward cell from a Pay: the day label, the highlight and completed markers, and
 * a single reward shown by name, image and amount. That reward is the first item entry if there is
 * one, otherwise real money, game money or experience, whichever is first above zero, otherwise an
 * empty entry. Each serialized reference is null-checked, so a prefab may leave any of them out.
 */
using System.Linq;
using Drameren;
using UnityEngine;

public class UIDailyRewardItem : MonoBehaviour
{
    [SerializeField] private UILabel m_DayLabel;
    [SerializeField] private UILabel m_ItemLabel;
    [SerializeField] private UILabel m_AmountLabel;
    [SerializeField] private UIBaseImage m_ItemImage;
    [SerializeField] private GameObject m_HighlightContainer;
    [SerializeField] private GameObject m_CompleteContainer;
    [SerializeField] private GameObject m_AmountContainer;
    [SerializeField] private bool m_AlwaysShowAmount;

    public void Display(Pay reward, int dayNumber, bool highlight, bool completed)
    {
        if (m_DayLabel != null)
        {
            m_DayLabel.text = LocMan.GetStrFormat("daily_window_day", dayNumber);
        }

        if (m_HighlightContainer != null)
        {
            m_HighlightContainer.SetActive(highlight);
        }

        if (m_CompleteContainer != null)
        {
            m_CompleteContainer.SetActive(completed);
        }

        // Only the first item entry is shown; a null item list is handled the same as an empty
        // one.
        var itemPrice = reward.m_Items != null ? reward.m_Items.FirstOrDefault() : null;

        string itemName;
        int itemId;
        int itemAmount;
        if (itemPrice != null)
        {
            var item = PrefabData<ItemManager>.Instance.GetItem(itemPrice.m_ItemId);
            // An id unknown to ItemManager gives an empty name, but its id and amount are still
            // shown.
            itemName = item != null ? LocMan.GetStr(item.m_itemNameKey) : string.Empty;
            itemId = itemPrice.m_ItemId;
            itemAmount = itemPrice.m_Amount;
        }
        else if (reward.m_RealMoney > 0)
        {
            itemName = LocMan.GetStr("money_real_label");
            // The non-item cases use fixed ids as the image's texture id.
            itemId = 900003;
            itemAmount = reward.m_RealMoney;
        }
        else if (reward.m_GameMoney > 0)
        {
            itemName = LocMan.GetStr("money_game_label");
            itemId = 900004;
            itemAmount = reward.m_GameMoney;
        }
        else if(reward.m_Experience >0)
        {
            itemName = LocMan.GetStr("experience_label");
            itemId = 900005;
            itemAmount = reward.m_Experience;
        }
        else
        {
            itemName = string.Empty;
            itemId = 900000;
            itemAmount = 0;
        }

        if (m_ItemLabel != null)
        {
            m_ItemLabel.text = itemName;
        }

        if (m_ItemImage != null)
        {
            m_ItemImage.TextureId = itemId;
        }

        if (m_AmountLabel != null)
        {
            m_AmountLabel.text = itemAmount.ToString();
        }

        if(m_AmountContainer != null)
        {
            // A single item of amount 1 hides the amount unless m_AlwaysShowAmount is set; money
            // or experience of 1 is handled the same way.
            m_AmountContainer.SetActive(itemAmount > 1 || m_AlwaysShowAmount);
        }
    }
}

/*
 * Tile for one required item. It shows the item's image, name and owned/required amount, and dims
 * the image when the player holds too few. Pressing its button raises OnButtonClick with the item
 * id.
 */
using System;
using UnityEngine;

public class UILargeItemPanel : MonoBehaviour 
{
    public event Action<int> OnButtonClick;

    public UILabel m_Label;

    public UIBaseImage m_Image;

    public UIBaseButton m_Button;

    public UILabel m_AmountLabels;

    public GameObject m_ComleteObject;

    private int m_ItemID;

    private void Awake()
    {
        // The handler is subscribed in Awake, so a click before Init reports id 0.
        m_Button.OnButtonClick += HandleOnButtonClick;
    }

    private void HandleOnButtonClick(UIBaseControl obj)
    {
        if (OnButtonClick != null)
        {
            OnButtonClick(m_ItemID);
        }
    }

    public void Init(int ID, int Amount, bool showAmount = true)
    {
        m_ItemID = ID;

        m_Image.TextureId = ID;

        BaseItem item = PrefabData<ItemManager>.Instance.GetItem(ID);

        if (item != null && m_Label != null)
        {
            m_Label.text = LocMan.GetStr(item.m_itemNameKey);
        }

        InventorySlot slot = InventoryManager.Instance.GetSlot(ID);

        // Example: owning 3 of 5 shows 3/5, hides the complete marker and sets image alpha to 0.5.
        // Owning 5 or more shows full alpha with the marker on.
        if (slot != null && showAmount)
        {
            m_AmountLabels.text = slot.Amount.ToString() + "/" + Amount.ToString();

            if (m_ComleteObject != null)
            {
                m_ComleteObject.SetActive(Amount <= slot.Amount);
            }

            if (Amount > slot.Amount)
            {
                m_Image.Color = new Color(1f, 1f, 1f, 0.5f);
            }
            else
            {
                m_Image.Color = new Color(1f, 1f, 1f, 1f);
            }
        }
        else
        {
            // With no inventory slot, or with showAmount false, the amount text is cleared and the
            // image is shown at full alpha.
            if (m_ComleteObject != null)
            {
                m_ComleteObject.SetActive(false);
            }

            m_AmountLabels.text = string.Empty;

            m_Image.Color = new Color(1f, 1f, 1f, 1f);
        }
    }
}

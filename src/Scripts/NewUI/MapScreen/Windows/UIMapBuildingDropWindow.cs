/*
 * Shows the items a contract can yield when it completes. OnOpened takes the ContractItem passed
 * as context, hooks the close button and sets the caption. InitRewardList then filters the
 * completion reward groups into a Pay that the resource list displays. OnClosed unhooks the
 * button.
 */
using System.Collections.Generic;
using Drameren;
using UnityEngine;

public class UIMapBuildingDropWindow : UIBaseWindow
{
    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UIResourceList m_ResourceList;

    private ContractItem m_ContractItem;

    protected override void OnOpened(object context)
    {
        // Callers must pass a ContractItem, because InitRewardList reads its rewards straight
        // away.
        m_ContractItem = context as ContractItem;
        m_CloseButton.OnButtonClick += OnCloseButtonPressed;

        m_WindowCaption.SetText(LocMan.GetStr("drop_window_caption"));

        InitRewardList();
    }

    private void InitRewardList()
    {
        var items = new List<ItemPrice>();
        // An item is listed only if its group is Available and the item passes both CheckUnlock
        // and IsAvailable. Amounts are copied as stored and never merged, so the same item id in
        // two available groups is listed twice.
        foreach (RewardContainerGroup group in m_ContractItem.m_completeRewards.Groups)
        {
            if (group.Available)
            {
                foreach (RewardContainerItem item in group.Items)
                {
                    BaseItem baseItem = PrefabData<ItemManager>.Instance.GetItem(item.ItemId);
                    if (baseItem.CheckUnlock(null) && baseItem.IsAvailable())
                    {
                        items.Add(new ItemPrice { m_ItemId = item.ItemId, m_Amount = item.Amount });
                    }
                }
            }
        }
        m_ResourceList.Init(new Pay { m_Items = items });
    }

    protected override void PlaySoundOnOpen()
    {
        SoundManager.Instance.PlaySound("sfx_016");
    }

    protected override void OnClosed()
    {
        m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
    }

    private void OnCloseButtonPressed(UIBaseControl obj)
    {
        Close();
    }
}

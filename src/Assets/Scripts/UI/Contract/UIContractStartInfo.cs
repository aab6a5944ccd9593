/*
 * Shows a contract's start cost as resource entries in one grid, with money first and then items,
 * capped at five entries. Item entries are linked to the storage of the contract's mine when one
 * is found.
 */
using System.Linq;
using Drameren;
using UnityEngine;

public class UIContractStartInfo : MonoBehaviour
{
    public UIResourceItem m_ResourceItemPrefab;
    public UIGridPlus m_ResourceList;

    public void Refresh(Contract contract)
    {
        var resCounter = 0;
        var startPrice = contract.GetStartPrice();

        Tools.DestroyAllChildren(m_ResourceList.transform);
        // Money counts as one entry, plus one per item. Below 4 entries, EnableLackWithPrice is
        // set on every entry; money plus 3 items gives 4, so it stays off.
        var itemsCount = (startPrice.m_GameMoney > 0 ? 1 : 0) + startPrice.m_Items.Count();

        if (startPrice.m_GameMoney > 0)
        {
            var res = (UIResourceItem)Instantiate(m_ResourceItemPrefab);
            res.EnableLack = true;
            res.EnableLackWithPrice = itemsCount < 4 ? true : false;
            // Assigning the parent this way keeps world scale, so the local scale is reset to one
            // afterwards.
            res.transform.parent = m_ResourceList.transform;
            res.transform.localScale = Vector3.one;
            res.Init(UIResourceItem.SILVER, startPrice.m_GameMoney);
            resCounter++;
        }

        // storage stays null when the contract has no mine id or no storage object is found for
        // it, and that null is linked to each item entry.
        MapObjectStorage storage = null;
        if (contract.ContractData.m_MineId > 0)
        {
            var logic = Tools.GetMapStorageObjectLogicById(contract.ContractData.m_MineId);
            if (logic != null)
            {
                storage = logic.Storage;
            }
        }

        foreach (var itemPrice in startPrice.m_Items)
        {
            // The check runs before an entry is added, so at most five entries appear. With money
            // there are four items (counter 1 to 4); without money there are five (counter 0 to
            // 4).
            if (resCounter > 4)
            {
                break;
            }

            var res = (UIResourceItem)Instantiate(m_ResourceItemPrefab);
            res.transform.parent = m_ResourceList.transform;
            res.transform.localScale = Vector3.one;
            res.EnableLack = true;
            res.EnableLackWithPrice = itemsCount < 4 ? true : false;
            res.Init(itemPrice.m_ItemId, itemPrice.m_Amount);
            res.LinkMapObjectStorage(storage);
            
            resCounter++;
        }

        m_ResourceList.repositionNow = true;
    }
}

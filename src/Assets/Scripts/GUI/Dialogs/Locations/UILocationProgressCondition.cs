/*
 * Shows the start resources, reward and countdown for a location whose item is the air event item,
 * all taken from one fixed contract item. Set fills the grid once. Update then rewrites the timer
 * label every frame from the stored location's finish timestamp.
 */
using Drameren;
using UnityEngine;

public class UILocationProgressCondition : MonoBehaviour
{
    private Location m_Location;

    [SerializeField]
    private UIGridPlus m_StartResourceList;

    [SerializeField]
    private UILabel m_TimerLabel;

    [SerializeField]
    private UILabel m_ItemName;

    [SerializeField]
    private UITexturePlus m_Texture;

    public void Set(Location location)
    {
        if (location != null)
        {
            m_Location = location;

            // Any other location only stores the location and repositions the grid, leaving
            // texture, name and grid contents as they were.
            if (location.Item.m_itemId == Location.AIR_EVENT_ITEM_ID)
            {
                // The "as" cast yields null when the item is not a ContractItem, which skips every
                // panel below.
                ContractItem currentContract = (PrefabData<ItemManager>.Instance.GetItem(3136) as ContractItem);

                if (currentContract != null)
                {
                    foreach (var startItem in currentContract.m_startItems)
                    {
                        CreateLargeItemPanel(startItem.m_ItemId, startItem.m_Amount);
                    }

                    if (currentContract.m_rewardItems.Length > 0)
                    {
                        // ToString("D6") zero-pads the id to six digits, so id 42 loads
                        // "Textures/Dynamic/000042". Only the first reward is shown.
                        m_Texture.TextureName = "Textures/Dynamic/" + currentContract.m_rewardItems[0].m_ItemId.ToString("D6");
                        BaseItem curItem = PrefabData<ItemManager>.Instance.GetItem(currentContract.m_rewardItems[0].m_ItemId);
                        m_ItemName.text = LocMan.GetStr(curItem.m_itemNameKey);
                    }
                }
            }

            m_StartResourceList.repositionNow = true;
        }
    }

    /// <summary>
    /// Instantiates one panel prefab under the grid at the local origin, and the grid's reposition
    /// lays it out. showAmount stays false for the start items created above.
    /// </summary>
    private void CreateLargeItemPanel(int ItemID, int Amount, bool showAmount = false)
    {
        string Path = "prefabs/GUI/Windows/GridItems/UILocationWindowPanel";
        GameObject child = DynamicContentProvider.Load(Path) as GameObject;
        GameObject panel = Instantiate(child) as GameObject;
        panel.transform.parent = m_StartResourceList.gameObject.transform;
        panel.transform.localPosition = Vector3.zero;
        UILargeItemPanel curPanel = panel.GetComponent<UILargeItemPanel>();
        curPanel.Init(ItemID, Amount, showAmount);
    }

    private void Update()
    {
        if (m_Location != null)
        {
            // Remaining seconds are the finish timestamp minus the current Unix time; the value
            // goes negative after the finish and is passed on as is.
            m_TimerLabel.text = Tools.GetTimeFormat2((float)(m_Location.FinishTimestamp - Tools.GetUnixTimeInSeconds()));
        }
    }
}

/*
 * Lists a location's start price items in a grid and keeps a countdown label updated each frame.
 * Set creates the resource entries once. Update reads the stored location's finish timestamp.
 */
using Drameren;
using UnityEngine;

public class UILocationStartCondition : MonoBehaviour
{
    private Location m_Location;

    [SerializeField]
    private UIGridPlus m_StartResourceList;

    [SerializeField]
    private UILabel m_TimerLabel;

    public void Set(Location location)
    {
        if (location != null)
        {
            m_Location = location;
            var price = location.GetStartPrice();

            // Only the item entries of the price are listed here. A null item array skips the loop
            // but still repositions the grid.
            if (price.m_Items != null)
            {
                foreach (var item in price.m_Items)
                {
                    var resource = Tools.CreateResourceItem(m_StartResourceList.gameObject, "ResourceItem");
                    // Entries that CreateResourceItem could not create are skipped.
                    if (resource != null)
                    {
                        resource.Init(item);
                        if (item.m_ItemId == 3206)
                        {
                            resource.EnableFindButton = true;
                        }
                    }
                }
            }

            m_StartResourceList.repositionNow = true;
        }
    }
    private void Update()
    {
        if (m_Location != null)
        {
            m_TimerLabel.text = Tools.GetTimeFormat2((float)(m_Location.FinishTimestamp - Tools.GetUnixTimeInSeconds()));
        }
    }
}

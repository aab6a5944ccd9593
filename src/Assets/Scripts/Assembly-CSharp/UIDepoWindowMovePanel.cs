/*
 * Holds an item id, engine id, index and item panel reference for a movable depot panel. Clear
 * zeroes them and drops the panel.
 */
using UnityEngine;

public class UIDepoWindowMovePanel : MonoBehaviour
{
    public int m_ItemId;
    public int m_EngineId;
    public int m_Index = 0;
    public UIItemPanel m_ItemPanel;

    public UIDragPanelContents m_UIDragPanelContents;

    public void Clear()
    {
        m_ItemId = 0;
        m_EngineId = 0;
        m_Index = 0;
        m_ItemPanel = null;
    }
}

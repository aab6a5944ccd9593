/*
 * Tells the player which bridges are still required and can lead them to those bridges. OnOpened
 * takes the text and bridge list from a Context and hooks the close and find buttons, and OnClosed
 * unhooks the same handlers. Find highlights every listed bridge, focuses the map camera on the
 * first one's shield, ends route selection mode and closes all windows.
 */
using UnityEngine;

public class UIBridgeRequireWindow : UIBaseWindow
{
    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_findButton;

    [SerializeField]
    private UILabel m_textLabel;

    private Bridge[] m_bridges;
    
    protected override void OnOpened(object contextObject)
    {
        Context data = contextObject as Context;
        if (data != null)
        {
            if(m_textLabel != null)
            {
                m_textLabel.text = data.m_text;
            }

            m_bridges = data.m_requiredBridges;
        }

        if (m_closeButton != null)
        {
            m_closeButton.OnButtonClick += OnCloseWindowButtonClicked;
        }

        if (m_findButton != null)
        {
            m_findButton.OnButtonClick += OnFindButtonClicked;
        }
    }

    protected override void OnClosed()
    {
        if (m_closeButton != null)
        {
            m_closeButton.OnButtonClick -= OnCloseWindowButtonClicked;
        }

        if (m_findButton != null)
        {
            m_findButton.OnButtonClick -= OnFindButtonClicked;
        }
    }

    private void OnCloseWindowButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    private void OnFindButtonClicked(UIBaseControl obj)
    {
        // The length check guards the index to the first bridge. With an empty list the camera
        // stays where it is, but selection mode still ends and the windows still close.
        if (m_bridges.Length != 0)
        {
            foreach(Bridge bridge in m_bridges)
            {
                bridge.ShowGuideBuildBridge();
            }

            GameManager.Instance.m_MapCamera.StartFocusing(m_bridges[0].m_ShieldPosition.position);
        }

        RouteManager.Instance.DeactivateSelectionMode();

        WindowsManager.Instance.CloseAllWindows();
    }

    public sealed class Context
    {
        public string m_text;
        public Bridge[] m_requiredBridges;
    }
}

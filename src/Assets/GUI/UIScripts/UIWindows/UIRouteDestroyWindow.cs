/*
 * Confirmation window for downgrading the route given as context; a missing or wrongly typed
 * context closes it right away. It fills the localized button text, body text and optional
 * caption, then updates its resizers. The destroy button calls Downgrade on the route before
 * closing, while the close button and a background click only close.
 */
using UnityEngine;

public class UIRouteDestroyWindow : UIBaseWindow, IDefaultButtonContainer
{
    [SerializeField]
    private UIBaseButton m_CloseButton = null;

    [SerializeField]
    private UIBaseButton m_DestroyButton = null;

    [SerializeField]
    private UIWindowCaption m_WindowCaption = null;

    [SerializeField]
    private UILabel m_WindowTextLabel = null;

    [SerializeField]
    private UILabel m_ButtonLabel = null;

    [SerializeField]
    private UIBaseButton m_CloseBackground = null;

    [SerializeField]
    private UIResizer[] m_Resizers = null;

    private RouteLogic m_Route;

    public UIBaseButton DefaultButton
    {
        get { return m_DestroyButton; }
    }

    protected override void OnOpened(object context)
    {
        m_Route = context as RouteLogic;

        if (m_Route == null)
        {
            Close();
            return;
        }

        m_CloseBackground.OnButtonClick += OnCloseButtonClick;
        m_CloseButton.OnButtonClick += OnCloseButtonClick;
        m_DestroyButton.OnButtonClick += OnDestroyButtonClick;
        m_ButtonLabel.text = LocMan.GetStr("route_destroy_window_button");
        m_WindowTextLabel.text = LocMan.GetStr("route_destroy_window_text");
        if (m_WindowCaption != null)
            m_WindowCaption.text = LocMan.GetStr("route_destroy_window_caption");

        // Resizers run after the texts are set, so their sizes follow the new text.
        foreach (var resizer in m_Resizers)
        {
            resizer.UpdateSize();
        }

    }

    private void Destroy()
    {
        // Only downgrades the route; the window component itself is not destroyed here.
        m_Route.Downgrade();
    }

    private void OnDestroyButtonClick(UIBaseControl obj)
    {
        Destroy();
        Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }
}

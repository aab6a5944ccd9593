using UnityEngine;

/// Points at a widget of the active window, found by its tutorial tag (UIBaseWindow.LocateWidget), and clicks it.
public class PhaseClickWindowWidget : PhaseClick
{
    private string m_WidgetTag;
    private float m_ButtonSize;
    private float m_FocusSize;
    private TutorialArrowStyle m_ArrowStyle;
    private Vector2 m_ArrowOffset;
    private Vector2 m_FocusOffset;

    public PhaseClickWindowWidget(string widgetTag, float buttonSize = 0.05f, float focusSize = 0.05f, TutorialArrowStyle arrowStyle = TutorialArrowStyle.Down,
        Vector2 arrowOffset = default(Vector2), Vector2 focusOffset = default(Vector2))
    {
        m_WidgetTag = widgetTag;
        m_ButtonSize = buttonSize;
        m_FocusSize = focusSize;
        m_ArrowStyle = arrowStyle;
        m_ArrowOffset = arrowOffset;
        m_FocusOffset = focusOffset;
    }

    protected override GameObject FindTarget()
    {
        UIBaseWindow window = WindowsManager.Instance.ActiveWindow;
        return window != null ? window.LocateWidget(m_WidgetTag) : null;
    }

    protected override Camera FindCamera()
    {
        UIBaseWindow window = WindowsManager.Instance.ActiveWindow;
        return window != null ? window.WindowCamera : null;
    }

    protected override float GetButtonSize()
    {
        return m_ButtonSize;
    }

    protected override float GetFocusSize()
    {
        return m_FocusSize;
    }

    protected override TutorialArrowStyle GetArrowStyle()
    {
        return m_ArrowStyle;
    }

    protected override Vector2 GetArrowViewportOffset()
    {
        return m_ArrowOffset;
    }

    protected override Vector2 GetFocusViewportOffset()
    {
        return m_FocusOffset;
    }
}

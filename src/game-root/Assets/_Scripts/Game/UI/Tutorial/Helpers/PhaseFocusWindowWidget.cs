using UnityEngine;

/// Shows a widget of the active window (focus and arrow) and goes on at the player's click without clicking the widget.
public class PhaseFocusWindowWidget : PhaseClickWindowWidget
{
    public PhaseFocusWindowWidget(string widgetTag, float buttonSize = 10f, float focusSize = 10f, TutorialArrowStyle arrowStyle = TutorialArrowStyle.Down,
        Vector2 arrowOffset = default(Vector2), Vector2 focusOffset = default(Vector2))
        : base(widgetTag, buttonSize, focusSize, arrowStyle, arrowOffset, focusOffset)
    {
    }

    protected override void ClickAction()
    {
    }
}

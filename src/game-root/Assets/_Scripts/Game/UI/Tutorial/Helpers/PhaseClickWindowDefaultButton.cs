/*
 * Targets the default button of whichever window is active, as long as that window exposes one
 * through IDefaultButtonContainer. Button and focus sizes are chosen at construction.
 */
using UnityEngine;
public class PhaseClickWindowDefaultButton : PhaseClick{
    private float m_ButtonSize;
    private float m_FocusSize;

    /// <summary>
    /// The parameterless form uses 0.05 for both button size and focus size.
    /// </summary>
    public PhaseClickWindowDefaultButton() : this(0.05f, 0.05f){
    }
    public PhaseClickWindowDefaultButton(float buttonSize, float focusSize) {
        m_ButtonSize = buttonSize;
        m_FocusSize = focusSize;
    }
    protected override GameObject FindTarget(){
        IDefaultButtonContainer activeWindow = WindowsManager.Instance.ActiveWindow as IDefaultButtonContainer;
        if (activeWindow != null){
            return activeWindow.DefaultButton.gameObject;
        }
        return null;
    }

    protected override Camera FindCamera(){
        // The camera lookup accepts any active window, so it can return a camera even when that
        // window has no default button and the target is null.
        UIBaseWindow activeWindow = WindowsManager.Instance.ActiveWindow;
        if (activeWindow != null){
            return activeWindow.WindowCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle(){
        return TutorialArrowStyle.Left;
    }
    protected override float GetFocusSize(){
        return m_FocusSize;
    }
    protected override float GetButtonSize(){
        return m_ButtonSize;
    }
}

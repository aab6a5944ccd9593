/*
 * Lets the player rate the level and leave a comment. Opening the window takes the star count from
 * the context, and either button sends that count with the typed text to the server queue before
 * closing. While open, the window polls the on-screen keyboard twice a second and slides its
 * container up while the keyboard shows, then back to the centre when it hides.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// UI Окно комментариев игрока после пройдения уровня
/// </summary>
public class UICommentGameWindow : UIBaseWindow
{
    const float RESET_TIME = 0.5f;

    #region Fields

    [SerializeField]
    UIInput m_input;
    [SerializeField]
    UIBaseButton m_CloseButton;
    [SerializeField]
    UIBaseButton m_CommentButton;
    [SerializeField]
    GameObject m_Container;
    float m_ResetTime;
    /// <summary>
    /// True while the container is raised, so each keyboard change starts only one tween instead of
    /// one per poll.
    /// </summary>
    bool m_UpState;
    private Tweener m_Tween;
    private int m_Stars;

    #endregion
    
    void Update()
    {
        m_ResetTime -= Time.deltaTime;
        if (m_ResetTime < 0)
        {
            m_ResetTime = RESET_TIME;
            UpdateWindow();
        }
    }

    void UpdateWindow()
    {
        if (TouchScreenKeyboard.visible)
        {
            if(m_UpState) return;
            else
            {
                m_UpState = true;

                if (m_Tween != null)
                    m_Tween.Kill();
                // For example, on a 1080-pixel-high screen the container rises to local y 220 (540
                // minus 320).
                Vector3 newPosition = new Vector3(0, (Screen.height / 2f) -320);
                m_Tween = m_Container.transform.SavedDOLocalMove(newPosition, 0.5f);
            }
        }
        else
        {
            if(!m_UpState)return;
            else
            {
                m_UpState = false;
                if (m_Tween != null)
                    m_Tween.Kill();
                m_Tween = m_Container.transform.SavedDOLocalMove(Vector3.zero, 0.5f);
            }
        }
    }

    /// <summary>
    /// Создаем команду с обратной связью по поводу игры после закрытия окна
    /// </summary>
    void CreateFeedbackCommand()
    {
        SaveFeedbackCommand command = new SaveFeedbackCommand(m_Stars, m_input.text);
        ServerCommandTransport.Instance.EnqueueCommand(command);
    }

    protected override void OnOpened(object context)
    {
        // The context must print as an integer, such as 4; anything else makes int.Parse throw.
        m_Stars = int.Parse(context.ToString());
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_CommentButton.OnButtonClick += OnCloseButtonClicked;
    }

    void OnCloseButtonClicked(UIBaseControl obj)
    {
        CreateFeedbackCommand();
        Close();
    }
}

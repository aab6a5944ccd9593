/*
 * Plays a quest's two-character conversation. Opening activates the quest, hooks the next and skip
 * buttons and calls Init, which loads the dialog table, parks the portraits offscreen, hides both
 * bubbles and tweens the letterbox bars and dark background in. When the background tween ends,
 * ShowDialog swaps portraits and fades in the speaking side's bubble for the current phrase, then
 * sets loaded so clicks count. Next advances the phrase until it passes the last one, and skip
 * jumps straight to FinishDialog. FinishDialog fades everything out and closes the window, and
 * closing completes the quest and kills its coroutines and tweens.
 */
using System.Linq;
using System.Collections;
using UnityEngine;
using LorvoRiaUtils.Enumerations;

/// <summary>
/// CallEvent lets ITestScriptEntity callers forward UI events to the skip or next button.
/// </summary>
public class UIDialogWindow : UIBaseWindow, ITestScriptEntity
{
    public float m_characterShowSpeed = 0.5f;
    public float m_messageShowSpeed = 0.5f;
    public float m_backgroundMaxAlpha = 0.3f;
    /// <summary>
    /// Y distance each letterbox bar travels from the centre. Through BlackLineYPosition the top
    /// bar goes to minus this value and the bottom bar to plus it, for example -462 and 462.
    /// </summary>
    public float m_blackLineDistance = 462f;
    public GameObject m_topLine;
    public GameObject m_bottomLine;
    public UISprite m_background;
    public GameObject m_leftCharacter;
    public GameObject m_rightCharacter;
    public UIAnchor[] m_WindowAnchors;
    public Transform m_leftCharacterAnchor;
    public Transform m_rightCharacterAnchor;
    public DialogMessage m_leftMessage;
    public DialogMessage m_rightMessage;
    public UIBaseButton m_nextButton;
    public UIBaseButton m_skipButton;

    /// <summary>
    /// Local positions for the portrait anchors. OUT is 500 units beyond each side and IN is 300
    /// units inside it, both 300 below centre, and the left and right pairs mirror each other in x.
    /// </summary>
    private static readonly Vector3 LEFT_OFFSET_OUT = new Vector3(-500, -300, 0);
    private static readonly Vector3 LEFT_OFFSET_IN = new Vector3(300, -300, 0);
    private static readonly Vector3 RIGHT_OFFSET_OUT = new Vector3(500, -300, 0);
    private static readonly Vector3 RIGHT_OFFSET_IN = new Vector3(-300, -300, 0);

    private DialogData m_dialogData;
    private Dialog m_currentDialog;
    private int m_currentPhrase;
    /// <summary>
    /// -100 stands for no portrait chosen yet. ShowDialog compares these ids with each phrase's
    /// person ids to decide whether a portrait must be swapped.
    /// </summary>
    private int m_leftCharacterID = -100;
    private int m_rightCharacterID = -100;
    /// <summary>
    /// These flags track whether each portrait is on screen and each bubble is shown. ShowDialog
    /// and FinishDialog read them to pick which hide and show animations to run, so they must
    /// change together with those animations.
    /// </summary>
    private bool m_leftPersonVisible;
    private bool m_rightPersonVisible;
    private bool m_leftMessageVisible;
    private bool m_rightMessageVisible;

    private Quest m_quest;
    /// <summary>
    /// Gate for the next and skip buttons. It is false while a phrase animates or the dialog
    /// finishes, and set true once ShowDialog completes a phrase, so clicks during animation are
    /// ignored and coroutines do not overlap.
    /// </summary>
    private bool loaded = false;

    /// <summary>
    /// Tween target for the letterbox bars; the setter moves both bars at once through
    /// UpdateBlackLines.
    /// </summary>
    public float BlackLineYPosition
    {
        set
        {
            m_blackLineYpos = value;
            UpdateBlackLines();
        }
        get
        {
            return m_blackLineYpos;
        }
    }
    private float m_blackLineYpos;

    /// <summary>
    /// Reads and writes only the alpha of the background sprite's colour, keeping its RGB, so
    /// DOTween can fade it.
    /// </summary>
    public float BackgroundAlpha
    {
        set
        {
            var temp = m_background.color;
            temp.a = value;
            m_background.color = temp;
        }
        get
        {
            return m_background.color.a;
        }
    }

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        // The context is cast to Quest, and a quest that is not yet active is activated before the
        // dialog plays.
        m_quest = context as Quest;
        if (m_quest.State != QuestState.Active)
            m_quest.Activate();

        m_nextButton.OnButtonClick += OnNextButtonClick;
        m_skipButton.OnButtonClick += OnSkipButtonClick;

        // The quest's item id serves as the dialog id that Init matches against each dialog's
        // m_QuestId.
        Init(m_quest.ItemData.m_itemId);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        // Any close marks the quest complete and closes it, then stops this window's coroutines
        // and kills DOTween tweens whose target is this window.
        m_quest.Complete();
        m_quest.Close();

        StopAllCoroutines();
        DG.Tweening.DOTween.Kill(this);
    }

    public void Init(int dialogId)
    {
        // The dialog table is loaded again on every Init.
        m_dialogData =
            DynamicContentProvider.Load("GameData/Settings/Dialogs", typeof(DialogData)) as DialogData;

        // Bars collapse to the centre, portraits move offscreen, bubbles become transparent and
        // inactive and every visibility flag clears, so each Init starts from the same state
        // whatever ran before.
        m_topLine.transform.localPosition = Vector3.zero;
        m_bottomLine.transform.localPosition = Vector3.zero;
        m_leftCharacterAnchor.localPosition = LEFT_OFFSET_OUT;
        m_rightCharacterAnchor.transform.localPosition = RIGHT_OFFSET_OUT;

        // The field is set directly rather than through BlackLineYPosition, so the bars stay where
        // they were just placed and the tween below starts from 0.
        m_blackLineYpos = 0;


        m_leftMessage.Alpha = 0;
        m_rightMessage.Alpha = 0;

        m_leftMessage.gameObject.SetActive(false);
        m_rightMessage.gameObject.SetActive(false);

        m_leftPersonVisible = false;
        m_rightPersonVisible = false;
        m_leftMessageVisible = false;
        m_rightMessageVisible = false;

        // Anchors are given this window's camera so they position themselves against it.
        foreach (var anchor in m_WindowAnchors)
            anchor.uiCamera = this.WindowCamera;

        // Clicks stay ignored until the first phrase has been shown.
        loaded = false;

        // Id 0 selects the first dialog in the table. Any other id picks the first dialog whose
        // m_QuestId equals it, or null when none matches, and in that case StartDialog closes the
        // window right away.
        if (dialogId == 0)
        {
            m_currentDialog = m_dialogData.m_Dialogs[0];
            m_currentPhrase = 0;
        }
        else
        {
            m_currentDialog = m_dialogData.m_Dialogs.FirstOrDefault(d => d.m_QuestId == dialogId);
            m_currentPhrase = 0;
        }

        // These lines seed m_leftCharacterID and m_rightCharacterID from the first phrase.
        // ShowDialog destroys each portrait object and builds a new one before sliding it in.
        if (m_currentDialog != null)
        {
            m_leftCharacterID = m_currentDialog.m_Phrases[m_currentPhrase].m_LeftPersonId;
            m_rightCharacterID = m_currentDialog.m_Phrases[m_currentPhrase].m_RightPersonId;
            m_leftCharacter = CharacterUtility.CreateCharacterDialog(m_leftCharacterAnchor,
                m_leftCharacterID, CharacterImageOrientation.LookRight);
            m_rightCharacter = CharacterUtility.CreateCharacterDialog(m_rightCharacterAnchor,
                m_rightCharacterID, CharacterImageOrientation.LookLeft);
        }

        // Both tweens last one second: the bars open to m_blackLineDistance and the background
        // darkens to m_backgroundMaxAlpha. Only the background tween's completion starts the
        // dialog.
        DG.Tweening.DOTween.To(() => BlackLineYPosition, x => BlackLineYPosition = x, m_blackLineDistance, 1f);

        DG.Tweening.DOTween.To(() => BackgroundAlpha, x => BackgroundAlpha = x, m_backgroundMaxAlpha, 1f)
            .OnComplete(StartDialog);
    }

    private void UpdateBlackLines()
    {
        // Unity's overloaded == treats destroyed objects as null, so a tween that ticks after the
        // window or bars are destroyed does nothing.
        if (this == null || m_topLine == null || m_bottomLine == null)
            return;

        var newPos = m_topLine.transform.localPosition;
        newPos.y = -m_blackLineYpos;
        m_topLine.transform.localPosition = newPos;

        newPos = m_bottomLine.transform.localPosition;
        newPos.y = m_blackLineYpos;
        m_bottomLine.transform.localPosition = newPos;  
    }

    private void StartDialog()
    {
        // Guards against the tween callback arriving after the window was destroyed.
        if (this == null)
            return;

        if (m_currentDialog != null)
            StartCoroutine(ShowDialog());
        else
            Close();
    }

    private void OnNextButtonClick(UIBaseControl obj)
    {
        // Ignored until the current phrase has finished animating.
        if (loaded)
            OnClick();
    }

    private void OnSkipButtonClick(UIBaseControl obj)
    {
        if (loaded)
            OnSkip();
    }

    private void OnClick()
    {
        // Clearing loaded first blocks further clicks while the next phrase animates. Example:
        // with 3 phrases, a click at index 2 moves to 3, which is not below 3, so the dialog
        // finishes.
        loaded = false;
        m_currentPhrase++;
        if (m_currentPhrase >= m_currentDialog.m_Phrases.Length)
        {
            StartCoroutine(FinishDialog());
        }
        else
        {
            StartCoroutine(ShowDialog());
        }
    }

    /// <summary>
    /// Skips the remaining phrases; the quest is still completed when the window closes.
    /// </summary>
    private void OnSkip()
    {
        loaded = false;
        StartCoroutine(FinishDialog());
    }

    private IEnumerator ShowDialog()
    {
        // The steps run in a fixed order: first the left portrait is swapped, then the right, then
        // the speaker's bubble is shown and the other side's bubble is hidden. Each step waits for
        // its animation to end before the next one starts.
        var phrase = m_currentDialog.m_Phrases[m_currentPhrase];

        // A different id on a visible side means a new person there, so that side's bubble fades
        // out first and then the portrait slides offscreen. A phrase id of 0 therefore removes a
        // visible portrait and brings in none.
        if (m_leftPersonVisible && phrase.m_LeftPersonId != m_leftCharacterID)
        {

            if (m_leftMessageVisible)
                yield return StartCoroutine(HideLeftMessage());

            yield return StartCoroutine(StartEnumerator(HideLeftCharacter()));
            m_leftPersonVisible = false;
        }

        // A side is filled only when the phrase gives a non-zero id. The old portrait object is
        // destroyed and a new one is built on the offscreen anchor before sliding in.
        if (phrase.m_LeftPersonId != 0 && !m_leftPersonVisible)
        {
            m_leftCharacterID = phrase.m_LeftPersonId;
            if (m_leftCharacter != null)
                Destroy(m_leftCharacter);
            m_leftCharacter = CharacterUtility.CreateCharacterDialog(m_leftCharacterAnchor,
                m_leftCharacterID, CharacterImageOrientation.LookRight);
            yield return StartCoroutine(StartEnumerator(ShowLeftCharacter()));
            m_leftPersonVisible = true;
        }

        if (m_rightPersonVisible && phrase.m_RightPersonId != m_rightCharacterID)
        {

            if (m_rightMessageVisible)
                yield return StartCoroutine(HideRightMessage());

            yield return StartCoroutine(StartEnumerator(HideRightCharacter()));
            m_rightPersonVisible = false;
        }

        if (phrase.m_RightPersonId != 0 && !m_rightPersonVisible)
        {
            m_rightCharacterID = phrase.m_RightPersonId;
            if (m_rightCharacter != null)
                Destroy(m_rightCharacter);
            m_rightCharacter = CharacterUtility.CreateCharacterDialog(m_rightCharacterAnchor,
                m_rightCharacterID, CharacterImageOrientation.LookLeft);
            yield return StartCoroutine(StartEnumerator(ShowRightCharacter()));
            m_rightPersonVisible = true;
        }

        // If the speaker's bubble is already up, it fades out and back in with the new text before
        // the other bubble hides. Otherwise the other bubble hides first and the speaker's bubble
        // then fades in.
        if (phrase.m_IsTextLeftPerson)
        {
            if (m_leftMessageVisible)
            {
                yield return StartCoroutine(ChangeLeftMessage(phrase.m_LoaclizationKey));
                if (m_rightMessageVisible)
                    yield return StartCoroutine(HideRightMessage());
            }
            else
            {
                if (m_rightMessageVisible)
                    yield return StartCoroutine(HideRightMessage());
                yield return StartCoroutine(ShowLeftMessage(phrase.m_LoaclizationKey));
            }
        }
        else
        {
            if (m_rightMessageVisible)
            {
                yield return StartCoroutine(ChangeRightMessage(phrase.m_LoaclizationKey));
                if (m_leftMessageVisible)
                    yield return StartCoroutine(HideLeftMessage());
            }
            else
            {
                if (m_leftMessageVisible)
                    yield return StartCoroutine(HideLeftMessage());
                yield return StartCoroutine(ShowRightMessage(phrase.m_LoaclizationKey));
            }
        }

        // Unlocks the buttons and shows the next button once the phrase is fully on screen.
        if (!loaded)
        {
            loaded = true;
            m_nextButton.gameObject.SetActive(loaded);
        }
    }

    /// <summary>
    /// Wraps a DOTween WaitForCompletion instruction in a coroutine so StartCoroutine can wait on
    /// it like the message coroutines.
    /// </summary>
    private IEnumerator StartEnumerator(YieldInstruction instructions)
    {
        yield return instructions;
    }

    private void DialogFinished()
    {
        Close();
    }

    /// <summary>
    /// Fades out any visible bubbles, then slides out any visible portraits one at a time, then
    /// reverses the opening tweens. DialogFinished closes the window when the background fade ends.
    /// </summary>
    private IEnumerator FinishDialog()
    {
        if (m_rightMessageVisible)
        {
            yield return StartCoroutine(HideRightMessage());
            m_rightMessage.gameObject.SetActive(false);
        }

        if (m_leftMessageVisible)
        {
            yield return StartCoroutine(HideLeftMessage());
            m_leftMessage.gameObject.SetActive(false);
        }

        if (m_rightPersonVisible)
            yield return StartCoroutine(StartEnumerator(HideRightCharacter()));

        if (m_leftPersonVisible)
            yield return StartCoroutine(StartEnumerator(HideLeftCharacter()));


        DG.Tweening.DOTween.To(() => BlackLineYPosition, x => BlackLineYPosition = x, 0, 1f);

        DG.Tweening.DOTween.To(() => BackgroundAlpha, x => BackgroundAlpha = x, 0, 1f)
            .OnComplete(DialogFinished);
    }

    /// <summary>
    /// m_characterShowSpeed is used as a DOTween duration in seconds, so a larger value makes the
    /// slide slower.
    /// </summary>
    private YieldInstruction HideLeftCharacter()
    {
        return m_leftCharacterAnchor.SavedDOLocalMove(LEFT_OFFSET_OUT, m_characterShowSpeed).WaitForCompletion();
    }

    private YieldInstruction ShowLeftCharacter()
    {
        return m_leftCharacterAnchor.SavedDOLocalMove(LEFT_OFFSET_IN, m_characterShowSpeed).WaitForCompletion();
    }

    private YieldInstruction HideRightCharacter()
    {
        return m_rightCharacterAnchor.SavedDOLocalMove(RIGHT_OFFSET_OUT, m_characterShowSpeed).WaitForCompletion();
    }

    private YieldInstruction ShowRightCharacter()
    {
        return m_rightCharacterAnchor.SavedDOLocalMove(RIGHT_OFFSET_IN, m_characterShowSpeed).WaitForCompletion();
    }

    /// <summary>
    /// The text is set and the object activated while alpha is still 0, so the new text only
    /// appears as the bubble fades in.
    /// </summary>
    private IEnumerator ShowLeftMessage(string key)
    {
        m_leftMessageVisible = true;
        m_leftMessage.SetTextKey(key);
        m_leftMessage.gameObject.SetActive(true);
        YieldInstruction inst = DG.Tweening.DOTween.To(() => m_leftMessage.Alpha, x => m_leftMessage.Alpha = x, 1, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
    }

    /// <summary>
    /// The flag clears at the start, but the object is deactivated only after the fade reaches 0.
    /// </summary>
    private IEnumerator HideLeftMessage()
    {
        m_leftMessageVisible = false;
		YieldInstruction inst = DG.Tweening.DOTween.To(() => m_leftMessage.Alpha, x => m_leftMessage.Alpha = x, 0, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
        m_leftMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades to 0, swaps the text while invisible, then fades back to 1, so a change takes twice
    /// m_messageShowSpeed. The visibility flag stays set because the bubble ends up shown.
    /// </summary>
    private IEnumerator ChangeLeftMessage(string key)
    {
        YieldInstruction inst = DG.Tweening.DOTween.To(() => m_leftMessage.Alpha, x => m_leftMessage.Alpha = x, 0, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
        m_leftMessage.SetTextKey(key);
        inst = DG.Tweening.DOTween.To(() => m_leftMessage.Alpha, x => m_leftMessage.Alpha = x, 1, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
    }

    /// <summary>
    /// Right-side mirror of ShowLeftMessage.
    /// </summary>
    private IEnumerator ShowRightMessage(string key)
    {
        m_rightMessageVisible = true;
        m_rightMessage.SetTextKey(key);
        m_rightMessage.gameObject.SetActive(true);
        YieldInstruction inst = DG.Tweening.DOTween.To(() => m_rightMessage.Alpha, x => m_rightMessage.Alpha = x, 1, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
    }

    /// <summary>
    /// Right-side mirror of HideLeftMessage.
    /// </summary>
    private IEnumerator HideRightMessage()
    {
        m_rightMessageVisible = false;
		YieldInstruction inst = DG.Tweening.DOTween.To(() => m_rightMessage.Alpha, x => m_rightMessage.Alpha = x, 0, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
        m_rightMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Right-side mirror of ChangeLeftMessage.
    /// </summary>
    private IEnumerator ChangeRightMessage(string key)
    {
        YieldInstruction inst = DG.Tweening.DOTween.To(() => m_rightMessage.Alpha, x => m_rightMessage.Alpha = x, 0, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
        m_rightMessage.SetTextKey(key);
        inst = DG.Tweening.DOTween.To(() => m_rightMessage.Alpha, x => m_rightMessage.Alpha = x, 1, m_messageShowSpeed).WaitForCompletion();
        yield return inst;
    }

    /// <summary>
    /// ButtonSkip routes the event to the skip button and Own to the next button, each through
    /// SendMessage with the event's string value. Any other component returns false to signal the
    /// event was not handled.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonSkip:
                m_skipButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
            case ComponentId.Own:
                m_nextButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }
        return false;
    }
}

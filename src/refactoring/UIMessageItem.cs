/*
 * Slides a push message in and out as a four-state machine: Hidden, ShowAnimationPlaying, Visible,
 * HideAnimationPlaying. Show starts only from Hidden. Hide, and a click on the message, act only
 * while the message is showing or visible. Each animation's completion handler checks the state
 * first, so a tween that finishes after being replaced changes nothing. HideAnimationComplete
 * fires once the item is back in Hidden, so the owner can reuse it.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class UIMessageItem : MonoBehaviour {
  public enum MessageState {
    ShowAnimationPlaying,
    Visible,
    HideAnimationPlaying,
    Hidden
  }

  public UIBaseButton m_button;
  public UILabel m_label;

  private const float ANIMATION_DURATION = 0.50f;

  /// <summary>
  /// Slide target when the current location is the default one.
  /// </summary>
  private readonly static Vector3 VISIBLE_POSITION = new Vector3(0, 255, 0);
  /// <summary>
  /// Slide target for other locations. It is multiplied by the window scale; for example, a scale
  /// of 1.5 gives (0, 600, 0).
  /// </summary>
  private readonly static Vector3 VISIBLE_POSITION_LOCATIONS = new Vector3(0, 400, 0);
  private readonly static Vector3 HIDDEN_POSITION = new Vector3( 0, 0,0 );

  public MessageState State { get; private set; }
  public PushMessage DisplayingPushMessage { get; private set; }

  public event Action<UIMessageItem> HideAnimationComplete;

  private Tweener m_AnimationTweener;

  private void Start() {
    State = MessageState.Hidden;
    transform.localPosition = HIDDEN_POSITION;
    m_button.OnButtonClick += OnMessageButtonClicked;
    m_label.text = string.Empty;
  }

  private void OnMessageButtonClicked( UIBaseControl sender ) {
    // Unity's destroyed-object check: the component may already be gone when a callback arrives.
    if( !this ) {
      return;
    }

    if( State != MessageState.ShowAnimationPlaying &&
        State != MessageState.Visible ) {
      return;
    }

    if( DisplayingPushMessage == null ) {
      return;
    }

    // Runs the message's own click handling, then slides the item out.
    DisplayingPushMessage.OnMessageClick();
    Hide();
  }

  /// <summary>
  /// Returns false when the item is destroyed, not hidden, or given no message. Otherwise it starts
  /// sliding in and returns true.
  /// </summary>
  public bool Show( PushMessage pushMessage ) {
    if( !this ) {
      return false;
    }

    if( State != MessageState.Hidden ) {
      return false;
    }

    if( pushMessage == null ) {
      return false;
    }

    DisplayingPushMessage = pushMessage;
    m_label.text = DisplayingPushMessage.m_message;

    State = MessageState.ShowAnimationPlaying;
    // Stops any running tween so two moves never fight over the position.
    if( m_AnimationTweener != null ) {
      m_AnimationTweener.Kill();
    }
    transform.localPosition = HIDDEN_POSITION;

    // The target is chosen by whether the player is in the default location.
    var endValue = GameManager.LocationItemId == Location.DEFAULT_ITEM_ID
      ? VISIBLE_POSITION
      : VISIBLE_POSITION_LOCATIONS * RunOptions.Container.WindowScale.GetValue();
    m_AnimationTweener = TweenerExtentions.SavedDOLocalMove( this, endValue, ANIMATION_DURATION )
      .OnComplete( OnShowingAnimationCompleted );

    return true;
  }

  private void OnShowingAnimationCompleted() {
    if( !this ) {
      return;
    }

    if( State != MessageState.ShowAnimationPlaying ) {
      return;
    }

    State = MessageState.Visible;
    if( m_AnimationTweener != null ) {
      m_AnimationTweener.Kill();
    }
    var endValue = GameManager.LocationItemId == Location.DEFAULT_ITEM_ID
      ? VISIBLE_POSITION
      : VISIBLE_POSITION_LOCATIONS * RunOptions.Container.WindowScale.GetValue();
    // Snaps to the exact target at the end of the slide.
    transform.localPosition = endValue;
    m_AnimationTweener = null;
  }

  public void Hide() {
    if( !this ) {
      return;
    }

    if( State != MessageState.Visible &&
        State != MessageState.ShowAnimationPlaying ) {
      return;
    }

    // Can interrupt a slide-in that is still running. The slide-out starts from wherever the item
    // is.
    State = MessageState.HideAnimationPlaying;
    if( m_AnimationTweener != null ) {
      m_AnimationTweener.Kill();
    }

    m_AnimationTweener = TweenerExtentions.SavedDOLocalMove( this, HIDDEN_POSITION, ANIMATION_DURATION )
      .OnComplete( OnHidingAnimationCompleted );
  }

  private void OnHidingAnimationCompleted() {
    if( !this ) {
      return;
    }

    if( State != MessageState.HideAnimationPlaying ) {
      return;
    }

    State = MessageState.Hidden;
    if( m_AnimationTweener != null ) {
      m_AnimationTweener.Kill();
    }
    transform.localPosition = HIDDEN_POSITION;
    m_AnimationTweener = null;

    // Raised only after the item has fully reached the Hidden state.
    if( HideAnimationComplete != null ) {
      HideAnimationComplete( this );
    }
  }
}

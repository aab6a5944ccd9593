/*
 * An integer spinner that clamps its value to MinValue and MaxValue, with repeat buttons that step
 * faster when held. Every change goes through the Value setter, which clamps it and acts only when
 * it differs from the stored value. An actual change refreshes the label and button locks, then
 * raises ValueChange. Locked disables both buttons whatever the value.
 */
using System;
using UnityEngine;

public class UISpinnerWidget : UIBaseControl
{
    private const int SMALL_STEP = 1;
    private const int LARGE_STEP = 5;

    [SerializeField]    private UILabel         m_ValueLabel;
    [SerializeField]    private UILabel         m_CaptionLabel;
    [SerializeField]    private UIRepeatButton  m_IncreaseButton;
    [SerializeField]    private UIRepeatButton  m_DecreaseButton;

    /// <summary>
    /// Starts at 0 and is only clamped when assigned through Value.
    /// </summary>
    private int     m_Value;
    private int     m_MinValue = 1;
    private int     m_MaxValue = 99;
    private bool    m_Locked;

    public event Action<UISpinnerWidget, int>   ValueChange;

    public UILabel ValueLabel { get { return m_ValueLabel; } }
    public UILabel CaptionLabel { get { return m_CaptionLabel; } }
    public UIRepeatButton IncreaseButton { get { return m_IncreaseButton; } }
    public UIRepeatButton DecreaseButton { get { return m_DecreaseButton; } }

    /// <summary>
    /// Changing a bound does not clamp the value again or refresh the buttons; callers can call
    /// Refresh themselves.
    /// </summary>
    public int MinValue
    {
        get { return m_MinValue; }
        set { m_MinValue = value; }
    }

    public int MaxValue
    {
        get { return m_MaxValue; }
        set { m_MaxValue = value; }
    }

    public int Value
    {
        get { return m_Value; }
        set
        {
            // For example, 97 plus 5 is stored as 99; adding again leaves 99, so no event fires.
            int value2 = Mathf.Clamp(value, m_MinValue, m_MaxValue);
            if (m_Value != value2)
            {
                m_Value = value2;
                OnValueChanged();
            }
        }
    }

    public bool Locked
    {
        get { return m_Locked; }
        set
        {
            if (m_Locked != value)
            {
                m_Locked = value;
                Refresh();
            }
        }
    }

    private void Awake()
    {
        DecreaseButton.PressRepeat += OnDecreaseButtonPressed;
        IncreaseButton.PressRepeat += OnIncreaseButtonPressed;
    }

    private void OnDecreaseButtonPressed(UIRepeatButton sender)
    {
        // A button held longer than three repeat delays steps by 5 instead of 1; with a 0.2 s
        // delay the larger step starts after 0.6 s.
        if ((Time.time - sender.PressDownTime) > (sender.m_RepeatDelay * 3.0f))
        {
            Value -= LARGE_STEP;
        }
        else
        {
            Value -= SMALL_STEP;
        }
    }

    private void OnIncreaseButtonPressed(UIRepeatButton sender)
    {
        if ((Time.time - sender.PressDownTime) > (sender.m_RepeatDelay * 3.0f))
        {
            Value += LARGE_STEP;
        }
        else
        {
            Value += SMALL_STEP;
        }
    }

    private void OnValueChanged()
    {
        Refresh();

        if (this.ValueChange != null)
        {
            // Refresh runs first, so listeners see the label already updated.
            this.ValueChange(this, m_Value);
        }
    }

    public void Refresh()
    {
        ValueLabel.text = Value.ToString();

        if (Locked)
        {
            IncreaseButton.Locked = true;
            DecreaseButton.Locked = true;
        }
        else
        {
            // At a bound, the button that would go past it is locked.
            IncreaseButton.Locked = Value >= MaxValue;
            DecreaseButton.Locked = Value <= MinValue;
        }
    }
}

/*
 * Adapts a Research to IRapidObject so a rapid-finish window can show its remaining time,
 * instant-finish price and localized labels, and can trigger the instant finish. Rapid asks
 * ResearchManager to finish the research at once. On success it raises OnCloseRapidWindow and
 * returns true. Otherwise it passes the error to GameErrorHandler and returns false.
 */
using System;

public class ResearchRapidProxy : IRapidObject
{
    public ResearchRapidProxy(Research research)
    {
        this.Research = research;
    }

    public event Action<float> OnUpdateTime;
    public event Action OnCloseRapidWindow;

    public Research Research { get; private set; }

    public bool Rapid()
    {
        var error = new OptionalOut<GameError>();
        var result = ResearchManager.Instance.InstantFinishResearching(this.Research, error);

        if (result)
        {
            if (OnCloseRapidWindow != null)
            {
                OnCloseRapidWindow();
            }

            return true;
        }
        else
        {
            // A Recovered result runs Rapid again with the same research. This call still returns
            // false whatever the retry does, and a successful retry raises OnCloseRapidWindow
            // itself.
            GameErrorHandler.Handle(error.Value, errorHandlingResult =>
            {
                if (errorHandlingResult == GameErrorHandleResult.Recovered)
                {
                    Rapid();
                }
            });
        }

        return false;
    }

    public float Timer
    {
        get
        {
            return this.Research.RemainingTime;
        }
    }

    public Drameren.Pay RapidPrice
    {
        get
        {
            return this.Research.GetInstantFinishResearchingPay();
        }
    }

    public string TitleLabel
    {
        get
        {
            return LocMan.GetStr("instant_window_caption_label_research");
        }
    }

    public string TimerLabel
    {
        get
        {
            return LocMan.GetStr("instant_window_timer_label_research");
        }
    }

    public string PriceLabel
    {
        get
        {
            return LocMan.GetStr("instant_window_price_label_research");
        }
    }

    public int ID
    {
        get
        {
            return this.Research.Item.m_itemId;
        }
    }
}

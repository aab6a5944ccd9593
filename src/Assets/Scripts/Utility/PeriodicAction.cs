/*
 * Runs an action once each time the frame time passed to Tick adds up to an interval.
 */
using System;

public class PeriodicAction
{
    public PeriodicAction(Action action, float interval)
    {
        Action = action;
        Interval = interval;
    }

    public Action Action { get; set; }

    public float Interval { get; set; }

    public float AccumulatedTime { get; private set; }

    public void Tick(float deltaTime)
    {
        AccumulatedTime += deltaTime;
        if (AccumulatedTime >= Interval)
        {
            // Subtracting keeps the overshoot. With an interval of 1, ticks of 0.6 and 0.6 fire
            // once and leave 0.2. A single 3.5 tick fires once and leaves 2.5 for later ticks.
            AccumulatedTime -= Interval;
            Invoke();
        }
    }

    public void Reset()
    {
        AccumulatedTime = 0;
    }

    /// <summary>
    /// Fires immediately and leaves AccumulatedTime unchanged.
    /// </summary>
    public void Invoke()
    {
        if (Action != null)
        {
            Action();
        }
    }

    public override string ToString()
    {
        return string.Format("[PeriodicAction: Action={0}, Interval={1}, AccumulatedTime={2}]", Action, Interval, AccumulatedTime);
    }
}

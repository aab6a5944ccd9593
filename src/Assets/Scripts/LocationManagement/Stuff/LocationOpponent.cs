/*
 * Simulates an opponent whose resource amount grows with the square of a curve time. The curve
 * time only catches up with elapsed time at refresh points spaced by a random interval of at least
 * 1, and is capped at MaxCurveTime. Location sets the intervals and curve controls from level
 * parameters. Only elapsed time and curve time are stored.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocationOpponent
{
    private const string KEY_CURVE_TIME = "curve_time";
    private const string KEY_ELAPSED_TIME = "elapsed_time";

    public LocationOpponent()
    {
        RefreshIntervalMin = 1.0f;
        RefreshIntervalMax = 1.0f;
        CurveControlAmount = 1.0f;
        CurveControlTime = 1.0f;
        ElapsedTime = 0.0f;
        CurveTime = 0.0f;
        RefreshTime = 0.0f;
    }

    public float RefreshIntervalMin
    { get; set; }

    public float RefreshIntervalMax
    { get; set; }

    public float CurveControlTime
    { get; set; }

    public float CurveControlAmount
    { get; set; }

    public float MaxCurveTime
    { get; set; }

    public float ElapsedTime
    { get; private set; }

    public float CurveTime
    { get; private set; }

    public float RefreshTime
    { get; private set; }

    /// <summary>
    /// Example: CurveTime 30, CurveControlTime 60 and CurveControlAmount 1000 give t = 0.5 and
    /// floor(0.25 × 1000) = 250. Past CurveControlTime the amount exceeds CurveControlAmount.
    /// </summary>
    public int ResourceAmount
    {
        get
        {
            float t = CurveTime / CurveControlTime;
            return Mathf.FloorToInt(t * t * CurveControlAmount);
        }
    }

    public void Reset()
    {
        ElapsedTime = 0.0f;
        CurveTime = 0.0f;
        RefreshTime = 0.0f;
    }

    public void Tick(float deltaTime)
    {
        ElapsedTime += deltaTime;
        // RefreshTime starts at 0, so the first Tick after Reset or Restore refreshes immediately.
        if (ElapsedTime >= RefreshTime)
        {
            CurveTime = Mathf.Min(MaxCurveTime, ElapsedTime);
            RefreshTime = ElapsedTime + Mathf.Max(1.0f, Random.Range(RefreshIntervalMin, RefreshIntervalMax));
        }
    }

    public Dictionary<string, object> Store()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[KEY_ELAPSED_TIME] = ElapsedTime;
        data[KEY_CURVE_TIME] = CurveTime;
        return data;
    }

    public bool Restore(Dictionary<string, object> data)
    {
        ElapsedTime = data.GetFloat(KEY_ELAPSED_TIME, 0.0f);
        CurveTime = data.GetFloat(KEY_CURVE_TIME, 0.0f);
        // Setting RefreshTime to the elapsed time makes the next Tick refresh the curve right
        // away.
        RefreshTime = ElapsedTime;
        return true;
    }

    public override string ToString()
    {
        return string.Format("[LocationOpponent: RefreshIntervalMin={0}, RefreshIntervalMax={1}, CurveControlTime={2}, CurveControlAmount={3}, ElapsedTime={4}, CurveTime={5}, RefreshTime={6}, ResourceAmount={7}]", RefreshIntervalMin, RefreshIntervalMax, CurveControlTime, CurveControlAmount, ElapsedTime, CurveTime, RefreshTime, ResourceAmount);
    }
}

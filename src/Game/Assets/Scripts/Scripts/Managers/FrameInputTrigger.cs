using UnityEngine;

// Tells the managers whether the input controller saw a click in the current frame.
public static class FrameInputTrigger
{
    private static int m_ClickFrame = -1;

    public static bool ClickTriggered
    {
        get { return m_ClickFrame == Time.frameCount; }
    }

    public static void TriggerClick()
    {
        m_ClickFrame = Time.frameCount;
    }
}

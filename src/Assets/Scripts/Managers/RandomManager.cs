using System.Collections.Generic;

/// The game's random rolls; the generator state is kept in the profile so that a reload does not re-roll.
public class RandomManager : BaseManager, IStorable
{
    private uint m_State = (uint)System.Environment.TickCount | 1u;

    public static RandomManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<RandomManager>() : null; }
    }

    /// True with the given probability (0..1).
    public bool Roll(float probability)
    {
        return NextFloat() < probability;
    }

    private float NextFloat()
    {
        m_State ^= m_State << 13;
        m_State ^= m_State >> 17;
        m_State ^= m_State << 5;
        return (m_State >> 8) / 16777216f;
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData["state"] = (long)m_State;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        uint state = (uint)gameData.GetLong("state", 0);
        if (state != 0)
        {
            m_State = state;
        }
        return true;
    }
}

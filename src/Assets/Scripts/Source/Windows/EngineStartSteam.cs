using UnityEngine;

/// <summary>
/// Пар из трубы локомотива в окне транспорта, пока контракт запускается.
/// </summary>
public class EngineStartSteam : MonoBehaviour
{
    public ParticleSystem m_Steam;

    public void StartSteam()
    {
        if (m_Steam != null)
        {
            m_Steam.Play();
        }
    }

    public void StopSteam()
    {
        if (m_Steam != null)
        {
            m_Steam.Stop();
        }
    }
}

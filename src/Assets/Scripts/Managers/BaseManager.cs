using UnityEngine;

/// Base of the global managers that GameManager registers (from Prefabs/Managers/<Name>) and drives.
public class BaseManager : MonoBehaviour
{
    /// Called once after all managers are registered.
    public virtual void Init()
    {
    }

    /// Called once after the profile has been restored.
    public virtual void OnInstanceStart()
    {
    }

    public virtual void OnPause(bool paused)
    {
    }

    public virtual void Clear()
    {
    }
}

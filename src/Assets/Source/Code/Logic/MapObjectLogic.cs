using UnityEngine;

/// <summary>
/// Логика объекта карты, созданного по профайлу локации.
/// </summary>
public class MapObjectLogic : MonoBehaviour
{
    public MapObjectProfile Profile { get; private set; }

    public int Id
    {
        get { return Profile != null ? Profile.m_Id : 0; }
    }

    public virtual void Initialize(MapObjectProfile profile)
    {
        Profile = profile;
    }
}

using System;
using UnityEngine;

[Serializable]
public sealed class MapBuildingProfile : MapObjectProfile // Класс профиля объекта
{
    public int m_BaseItemId; // Начальный Id, из которого формируется список улучшений

    public int m_InstanceItemId;

    /// <summary>
    /// When true, Initialize and Restore put the building straight into Working.
    /// </summary>
    public bool m_Prebuilded; // Здание уже построено

}

/*
 * When the component starts, registers its transform with GUIManager as a drop collection point,
 * under a string key chosen from m_PositionType.
 */
using UnityEngine;

/// <summary>
/// Интерфейсная позиция, в которую "укладываются" ресурсы/деньги/ресурсы при получении.
/// </summary>
public class UICollectPosition : MonoBehaviour
{
    /// <summary>
    /// Тип позиции
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// Опыт
        /// </summary>
        Experience,
        /// <summary>
        /// Серебро
        /// </summary>
        GameMoney,
        /// <summary>
        /// Золото
        /// </summary>
        RealMoney,
        /// <summary>
        /// Ресурсы
        /// </summary>
        Resources,
        /// <summary>
        /// Инвентарь
        /// </summary>
        Inventory
    }

    /// <summary>
    /// Set in the inspector; decides which key Start registers.
    /// </summary>
    public PositionType m_PositionType;

    /// <summary>
    /// Runs in Start, so GUIManager.Instance must be available by the first frame this object is
    /// active.
    /// </summary>
    private void Start()
    {
        // The keys are fixed strings, not enum names: Resources registers as Resource and
        // Inventory as Water, so lookups must use these exact strings.
        switch (m_PositionType)
        {
            case PositionType.Experience:
                GUIManager.Instance.RegisterDropCollectionPoint("Experience", transform);
                break;
            case PositionType.GameMoney:
                GUIManager.Instance.RegisterDropCollectionPoint("GameMoney", transform);
                break;
            case PositionType.RealMoney:
                GUIManager.Instance.RegisterDropCollectionPoint("RealMoney", transform);
                break;
            case PositionType.Resources:
                GUIManager.Instance.RegisterDropCollectionPoint("Resource", transform);
                break;
            case PositionType.Inventory:
                GUIManager.Instance.RegisterDropCollectionPoint("Water", transform);
                break;
            default:
                break;
        }
    }
}

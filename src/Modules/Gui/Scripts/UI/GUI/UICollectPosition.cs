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

    public PositionType m_PositionType;

    private void Start()
    {
        switch (m_PositionType)
        {
            case PositionType.Experience:
                GUIManager.Instance.ExperienceInterfacePosition = transform.position;
                break;
            case PositionType.GameMoney:
                GUIManager.Instance.GameMoneyInterfacePosition = transform.position;
                break;
            case PositionType.RealMoney:
                GUIManager.Instance.RealMoneyInterfacePosition = transform.position;
                break;
            case PositionType.Resources:
                GUIManager.Instance.ResourceInterfacePosition = transform.position;
                break;
            case PositionType.Inventory:
                GUIManager.Instance.InventoryInterfacePosition = transform.position;
                break;
            default:
                break;
        }
    }
}

using UnityEngine;

/// <summary>
/// A class, representing the size of the UI item.
/// </summary>
public class UIListViewItemSize : MonoBehaviour
{
    #region Properties & fields

    /// <summary>
    /// The size of the item.
    /// </summary>
    [SerializeField]
    private Vector2 m_Size;

    #endregion Properties & fields

    #region Encapsulation API

    /// <summary>
    /// The size of the item.
    /// </summary>
    public Vector2 Size
    {
        get { return m_Size; }
        set { m_Size = value; }
    }

    #endregion

    /// <summary>
    /// Draws the gizmos.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // The box treats the object's position as the top-left corner, extending right and down
        // like the list layout; scale is ignored.
        Gizmos.DrawWireCube(transform.position + new Vector3(m_Size.x * 0.5f, m_Size.y * -0.5f), new Vector3(m_Size.x, m_Size.y));
    }
}

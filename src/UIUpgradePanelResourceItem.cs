using LorvoRiaUtils.Events;
using UnityEngine;

/// <summary>
/// contains required items on upgrade window.
/// </summary>
public class UIUpgradePanelResourceItem : MonoBehaviour
{
    [SerializeField] private UIBaseImage m_resourceIcon;
    [SerializeField] private UILabel m_resourceLabel;

    /// <summary>
    /// Accessor for resource icon
    /// </summary>
    public UIBaseImage ResourceIcon
    {
        get
        {
            return m_resourceIcon;
        }
        // Setters replace the widget references; to change what is shown, set the returned
        // widget's own fields.
        set
        {
            m_resourceIcon = value;
        }
    }

    /// <summary>
    /// Accessor for resource label text
    /// </summary>
    public UILabel ResourceLabel
    {
        get
        {
            return m_resourceLabel;
        }
        set
        {
            m_resourceLabel = value;
        }
    }
}

using LorvoRiaUtils.Events;
using UnityEngine;

/// <summary>
/// contains elements which are required in Upgrade window's quarter level panel multicolumn grid.
/// </summary>
public class UIUpgradePanelBigResourceItem : MonoBehaviour
{
    [SerializeField] private UIBaseImage m_resourceIcon;
    [SerializeField] private UILabel m_resourceLabel;
    [SerializeField] private UILabel m_resourceNameLabel;
    [SerializeField] private GameObject m_PriceContainer;
    [SerializeField] public bool m_isDisplayPrice = true;

    /// <summary>
    /// Accessor for resource icon
    /// </summary>
    public UIBaseImage ResourceIcon
    {
        get
        {
            return m_resourceIcon;
        }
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
            // Ignored while m_isDisplayPrice is false, and the label keeps its serialized
            // reference.
            if (m_isDisplayPrice)
            {
                m_resourceLabel = value;
            }
        }
    }

    /// <summary>
    /// Accessor for resource name label text
    /// </summary>
    public UILabel ResourceNameLabel
    {
        get
        {
            return m_resourceNameLabel;
        }
        set
        {
            m_resourceNameLabel = value;
        }
    }

    private void Start()
    {
        // Price container visibility follows m_isDisplayPrice only at Start; later changes to the
        // flag are not applied.
        if (m_PriceContainer != null)
        {
            m_PriceContainer.SetActive(m_isDisplayPrice);
        }
    }
}

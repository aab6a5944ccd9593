using UnityEngine;

// A resource in a contract's lists: its picture and its amount.
public class UIContractResourceItem : MonoBehaviour
{
    [SerializeField]
    private UIBaseImage m_ResourceIcon;

    [SerializeField]
    private UILabel m_ResourceCount;

    public UIBaseImage ResourceIcon { get { return m_ResourceIcon; } }

    public UILabel ResourceCount { get { return m_ResourceCount; } }

    public void Display(int itemId, int amount)
    {
        m_ResourceIcon.TextureId = itemId;
        m_ResourceCount.text = amount.ToString();
    }
}

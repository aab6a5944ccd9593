/*
 * Holds the two resource views of one exchange row.
 */
using UnityEngine;

public class UIResourceExchangeItem : MonoBehaviour {
    public UIResourceItem m_FirstResource;
    public UIResourceItem m_SecondResource;
}

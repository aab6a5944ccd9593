/*
 * Holds inspector references for a transport info block (button, icon, label and disable panel)
 * and has no logic.
 */
using UnityEngine;

public class UIContractTransportInfo : MonoBehaviour
{
    public UIBaseButton m_TransportWindowButton;
    public UIBaseImage m_Icon;
    public UILabel m_Label;
    public GameObject m_DisablePanel;
}

/*
 * Holds a reference to the active contracts HUD panel; its Start and Update do nothing.
 */
using UnityEngine;

public class UIRightHud : MonoBehaviour
{
    public UIActivContractsHUDPanel m_ActiveContractsPanel;

    void Start()
    {

    }

    void Update()
    {

    }
}

/*
 * Tutorial click step that points at the reputation button of the bottom HUD city panel.
 */
using UnityEngine;

public class PhaseClickHudReputation : PhaseClick {
  protected override GameObject FindTarget()
  {
    return GUIManager.Instance.BottomHudPanel.CityPanel.m_ReputationButton.gameObject;
  }

  protected override Camera FindCamera()
  {
    return GUIManager.Instance.m_InterfaceCamera;
  }
}

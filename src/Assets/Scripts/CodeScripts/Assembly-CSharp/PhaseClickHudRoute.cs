/*
 * Tutorial click step that points at the build-road button of the bottom HUD right panel.
 */
using UnityEngine;

public class PhaseClickHudRoute : PhaseClick {
  protected override GameObject FindTarget()
  {
    return GUIManager.Instance.BottomHudPanel.RightPanel.m_BuildRoadButton.gameObject;
  }

  protected override Camera FindCamera()
  {
    return GUIManager.Instance.m_InterfaceCamera;
  }
}

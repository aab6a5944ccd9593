/*
 * Cycles a sprite through a list of colors on a fixed real-time interval and restores the sprite's
 * original color when the component is disabled. OnEnable records the color that OnDisable puts
 * back.
 */
using UnityEngine;

public class UIEpilepsyFlicker : MonoBehaviour {

  #region Internal

  [SerializeField]
  private UISprite m_Sprite;

  [SerializeField]
  private Color[] m_Colors;

  [SerializeField]
  private float m_Interval = 0.2f;

  private float m_ChangeColorTimestamp;

  private Color m_InitialColor;

  #endregion

  #region Methods

  private void OnEnable() {
    if (m_Sprite != null) {
      m_InitialColor = m_Sprite.color;
    }
  }

  private void OnDisable() {
    if (m_Sprite != null) {
      m_Sprite.color = m_InitialColor;
    }
  }

  private void Update() {
    // Uses unscaled real time, so the flicker keeps going while the game is paused.
    if (Time.realtimeSinceStartup >= m_ChangeColorTimestamp) {
      if (m_Sprite != null && m_Colors.Length > 0) {
        // The index comes from absolute time, not from a counter. For example, at 1.05 s with a
        // 0.2 s interval and 3 colors: 1.05 / 0.2 = 5.25, which truncates to 5, and 5 % 3 = 2.
        int colorIndex = (int)(Time.realtimeSinceStartup / m_Interval) % m_Colors.Length;
        m_Sprite.color = m_Colors[colorIndex];
      }
      // Moves the next check one interval ahead even when nothing was drawn.
      m_ChangeColorTimestamp = Time.realtimeSinceStartup + m_Interval;
    }
  }

  #endregion

}

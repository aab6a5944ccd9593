/*
 * Each enable resets to the reputation panel, hiding the replacement panel.
 */
using UnityEngine;


public class LeaderPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ReplacementPanel;

	[SerializeField]
	private GameObject m_ReputationPanel;

	private void OnEnable()
	{
		m_ReplacementPanel.SetActive(false);
		m_ReputationPanel.SetActive(true);
	}
}

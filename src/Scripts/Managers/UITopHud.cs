using UnityEngine;

// The top HUD: GUIManager shows and hides it by the messages ForceShowHud and ForceHideHud.
public class UITopHud : MonoBehaviour
{
	public static readonly Vector3 HIDDEN_POSITION = new Vector3(0f, 1024f, 0f);

	private Vector3 m_VisiblePosition;

	public bool Visible { get; private set; }

	private void Awake()
	{
		m_VisiblePosition = transform.localPosition;
		Visible = true;
	}

	public void ForceShowHud()
	{
		Visible = true;
		transform.localPosition = m_VisiblePosition;
	}

	public void ForceHideHud()
	{
		Visible = false;
		transform.localPosition = m_VisiblePosition + HIDDEN_POSITION;
	}
}

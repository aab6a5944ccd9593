using UnityEngine;

// The top HUD: the player's silver, gold, level and experience; GUIManager shows and hides it by the messages ForceShowHud and ForceHideHud.
public class UITopHud : MonoBehaviour
{
	public static readonly Vector3 HIDDEN_POSITION = new Vector3(0f, 1024f, 0f);

	[SerializeField] private UIHudAmount m_Silver;
	[SerializeField] private UIHudAmount m_Gold;
	[SerializeField] private UIHudAmount m_Level;
	[SerializeField] private UIHudAmount m_Experience;

	private Vector3 m_VisiblePosition;

	public bool Visible { get; private set; }

	private void Awake()
	{
		m_VisiblePosition = transform.localPosition;
		Visible = true;
	}

	private void Update()
	{
		PlayerProfileManager profile = PlayerProfileManager.Instance;
		if (profile == null)
		{
			return;
		}
		m_Silver.Amount = profile.MoneyGame;
		m_Gold.Amount = profile.MoneyReal;
		m_Level.Amount = profile.PlayerLevel;
		m_Experience.Amount = profile.Experience;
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

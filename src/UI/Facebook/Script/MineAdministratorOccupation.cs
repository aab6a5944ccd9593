using System.Collections.Generic;

/// <summary>
/// Друг из соцсети, работающий администратором рудника.
/// </summary>
public class MineAdministratorOccupation
{
	public int m_MineId;
	public string m_FacebookUserId;

	public MineAdministratorOccupation()
	{
	}

	public MineAdministratorOccupation(int mineId, string facebookUserId)
	{
		m_MineId = mineId;
		m_FacebookUserId = facebookUserId;
	}

	public Dictionary<string, object> Store()
	{
		return new Dictionary<string, object> { { "mine_id", m_MineId }, { "fb_user_id", m_FacebookUserId } };
	}

	public bool Restore(Dictionary<string, object> data)
	{
		m_MineId = data.GetInt("mine_id", 0);
		m_FacebookUserId = data.GetString("fb_user_id", null);
		return m_MineId != 0 && !string.IsNullOrEmpty(m_FacebookUserId);
	}
}

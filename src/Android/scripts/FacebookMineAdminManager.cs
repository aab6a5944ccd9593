/*
 * Serializable record pairing a user and social id with a mine and a request state.
 */
using System;

[Serializable]
public class FacebookMineAdmin
{
	public enum State
	{
		Requested = 0,
		Accepted,
		Working
	}

	public string m_UserId;

	public string m_FacebookId;

	public int m_MineId;

	public State m_State;
}

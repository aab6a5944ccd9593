/*
 * Names a mine, its chosen administrators' Facebook ids and their item cost.
 */
using System.Collections.Generic;

public class RetainMineAdminProfile
{
	public int m_MineId;
	public int m_AdministratorItemId;
	public int m_AdministratorItemsAmount;

	public List<string> m_AdministratorFacebookUserIds;
}

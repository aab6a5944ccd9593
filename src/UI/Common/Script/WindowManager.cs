/*
 * Groups a window name, an untyped data payload and a position.
 */
using UnityEngine;
using MiriVik;

public class WindowParameters
{
	public string	m_windowName;
	public object	m_data;
	public Vector3	m_position;
}

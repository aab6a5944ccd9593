using UnityEngine;

// One grid of a UIGridsList and the place it sits at.
public class GridData
{
	public UIGrid grid;

	public Vector3 m_vPosition;
}

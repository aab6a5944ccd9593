/*
 * Carousel lamp: a click moves its container to panel m_Number without showing a guide.
 */
using UnityEngine;

public class UILampButton : MonoBehaviour {

	public int m_Number;
	public UIContractContainer m_ContractContainer;


	public UILampButton ()
	{
	}

	void OnClick()
	{
		if (m_ContractContainer != null)
			m_ContractContainer.MoveTo (m_Number, false);
	}

}

/*
 * Passes its click on to m_Target's OnClick handlers; a target with no receiver raises no error.
 */
using UnityEngine;

public class ReferralClickMessage : MonoBehaviour
{
	private void OnClick()
	{
		if (this.m_Target != null)
		{
			this.m_Target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	public GameObject m_Target;
}

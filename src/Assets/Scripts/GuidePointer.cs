using UnityEngine;

/// The pointer shield that a BaseGuide puts over an object; it removes itself when its visible time is over.
public class GuidePointer : MonoBehaviour
{
	public float m_visibleTime = 5f;

	private void Update()
	{
		m_visibleTime -= Time.deltaTime;
		if (m_visibleTime <= 0f)
		{
			Destroy(gameObject);
		}
	}
}

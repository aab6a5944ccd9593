/*
 * Shows a highlight shield prefab under a target transform and removes it again, either through
 * HideGuide or when the GUI pointer raises OnRemoveAllPointers. Start subscribes to that event and
 * OnDestroy unsubscribes, so the guide reacts to it only while it exists. ShowGuide creates the
 * shield lazily and then reuses it, re-parenting and resetting it on every call. Subclasses can
 * override creation, showing and hiding.
 */
using UnityEngine;

public class BaseGuide : MonoBehaviour
{
	public Transform m_GuidePosition;

	public bool m_useCustomZPosition = false;
	public float m_zPosition = 0;

	protected GuidePointer m_GuideShield = null;

	private void Start()
	{
		GUIManager bm = GUIManager.Instance;

		if (bm != null)
		{
			bm.m_Pointer.OnRemoveAllPointers += HandleOnRemoveAllPointers;
		}
	}

	void HandleOnRemoveAllPointers ()
	{
		HideGuide ();
	}

	void OnDestroy()
	{
		GUIManager bm = GUIManager.Instance;
		if(bm != null && bm.m_Pointer != null)
		{
			bm.m_Pointer.OnRemoveAllPointers -= HandleOnRemoveAllPointers;
		}
	}

	public virtual void ShowGuide()
	{
		ShowGuide(5f);
	}

	public virtual void ShowGuide(float time)
	{
		// The shield is created only on the first show or after HideGuide has cleared it; later
		// calls reposition the existing one.
		if(m_GuideShield == null) m_GuideShield = CreateGuideShield();
		if(m_GuideShield != null)
		{
			Transform parent = GetGuidePosition();
			NGUITools.SetLayer(m_GuideShield.gameObject, parent.gameObject.layer);
			m_GuideShield.transform.parent = parent;
			m_GuideShield.m_visibleTime = time;
			m_GuideShield.transform.localScale = Vector3.one;
			// Local z is m_zPosition when m_useCustomZPosition is set, otherwise 100 less than
			// GameGrid.MapShieldLayer.
			m_GuideShield.transform.localPosition = new Vector3(0, 0, m_useCustomZPosition ? m_zPosition : GameGrid.MapShieldLayer - 100);
			m_GuideShield.transform.localRotation = Quaternion.identity;

			UIWorldAnchor anchor = m_GuideShield.GetComponent<UIWorldAnchor>();
			if (anchor != null)
			{
				anchor.WorldAnchor = parent != null ? parent : transform;
				anchor.enabled = false;
			}
		}
	}

	public virtual void HideGuide()
	{
		if(m_GuideShield != null)
		{
			Destroy(m_GuideShield.gameObject);
			m_GuideShield = null;
		}
	}

	public virtual GuidePointer CreateGuideShield()
	{
		GameObject prefab = DynamicContentProvider.Load("Prefabs/GUI/HighlightShield") as GameObject;

		if (prefab != null)
		{
			GameObject tmpGameObject = Instantiate(prefab) as GameObject;
			return tmpGameObject.GetComponent<GuidePointer>();
		}

		return null;
	}

	public Transform GetGuidePosition()
	{
		if(m_GuidePosition == null)
		{
			m_GuidePosition = GetComponent<Transform>();
		}

		return m_GuidePosition;
	}
}

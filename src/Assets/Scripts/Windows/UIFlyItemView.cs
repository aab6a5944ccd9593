using System.Collections;
using UnityEngine;

// A resource picture with its amount that flies from where it was earned to its counter on the HUD, then goes.
public class UIFlyItemView : MonoBehaviour
{
	private const float FLY_TIME = 1f;

	[SerializeField]
	private UIBaseImage m_Image;

	[SerializeField]
	private UILabel m_AmountLabel;

	public void Init(Vector3 fromPosition, Vector3 toPosition, int textureId, int amount)
	{
		if (m_Image != null)
		{
			m_Image.TextureId = textureId;
		}
		if (m_AmountLabel != null)
		{
			m_AmountLabel.text = "+" + amount;
		}
		transform.position = fromPosition;
		StartCoroutine(Fly(fromPosition, toPosition));
	}

	private IEnumerator Fly(Vector3 fromPosition, Vector3 toPosition)
	{
		for (float t = 0f; t < FLY_TIME; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(fromPosition, toPosition, t / FLY_TIME);
			yield return null;
		}
		transform.position = toPosition;
		Destroy(gameObject);
	}
}

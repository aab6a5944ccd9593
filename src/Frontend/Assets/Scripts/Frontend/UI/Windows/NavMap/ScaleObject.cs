using UnityEngine;

/// <summary>
/// Масштаб объекта интерфейса относительно исходного: по нему пересчитываются размеры ячеек.
/// </summary>
public class ScaleObject : MonoBehaviour
{
	public Vector3 m_BaseScale = Vector3.one;

	public float GetScaleFactor()
	{
		return m_BaseScale.x != 0f ? transform.localScale.x / m_BaseScale.x : 1f;
	}
}

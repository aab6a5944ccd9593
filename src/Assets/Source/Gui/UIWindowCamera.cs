/*
 * Before this camera renders, clears its target texture's color and depth to transparent black
 * unless m_disableClear is set.
 */
using UnityEngine;

public class UIWindowCamera : MonoBehaviour
{
	private Camera m_CameraComponent;

	public bool m_disableClear;

	private void Awake()
	{
		this.m_CameraComponent = base.GetComponent<Camera>();
	}

	private void OnPreRender()
	{
		if (!this.m_disableClear)
		{
			Graphics.SetRenderTarget(this.m_CameraComponent.targetTexture);
			GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
		}
	}
}

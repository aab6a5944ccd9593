using System;
using System.Collections;
using UnityEngine;

// The blurred backdrop behind windows: fades its alpha in and out over time and tells when it is done.
public class Blur : MonoBehaviour
{
	public event Action OnFadeInComplete;

	public event Action OnFadeOutComplete;

	public Texture2D BlurTexture { get; set; }

	public float Alpha { get; private set; }

	public bool StandartMaterial { get; private set; }

	public void SetStandartMaterial()
	{
		StandartMaterial = true;
	}

	public void FadeIn(float time, float alpha)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(time, alpha, OnFadeInComplete));
	}

	public void FadeOut(float time)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(time, 0f, OnFadeOutComplete));
	}

	private IEnumerator Fade(float time, float target, Action complete)
	{
		float start = Alpha;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			Alpha = Mathf.Lerp(start, target, t / time);
			yield return null;
		}
		Alpha = target;
		if (complete != null)
		{
			complete();
		}
	}
}

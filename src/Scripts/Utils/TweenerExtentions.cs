using DG.Tweening;
using UnityEngine;

public static class TweenerExtentions
{
	public static Tweener SavedDOLocalMove(this Component target, Vector3 endValue, float duration)
	{
		return target.transform.DOLocalMove(endValue, duration);
	}

	public static Tweener SavedDOLocalMove(this GameObject target, Vector3 endValue, float duration)
	{
		return target.transform.DOLocalMove(endValue, duration);
	}

	public static Tweener SavedDOScale(this Component target, Vector3 endValue, float duration)
	{
		return target.transform.DOScale(endValue, duration);
	}

	public static Tweener SavedDOLocalRotation(this Component target, Vector3 endValue, float duration)
	{
		return target.transform.DOLocalRotate(endValue, duration);
	}
}

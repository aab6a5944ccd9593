using UnityEngine;

/// A component of which the scene holds one; Instance finds it.
public class Singleton<T> : MonoBehaviour where T : Component
{
	private static T s_Instance;

	public static T Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(T)) as T;
			}
			return s_Instance;
		}
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = this as T;
		}
	}
}

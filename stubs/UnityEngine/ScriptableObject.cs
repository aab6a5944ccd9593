// Stand-in for the Unity engine (not rebuilt): ScriptableObject, a data asset.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Cloner.Create(type);
			Cloner.FillSerialized(so, 0);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}

// Stand-in for the Unity engine (not rebuilt): the Android bridge. Off-device there is no Java VM: as in a Unity
// desktop player, the objects are made and every call does nothing and answers the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}

// Stand-in for the Unity engine (not rebuilt): the child namespaces that scripts import without using a member of.
namespace UnityEngine.Assertions
{
	public static class Assert { }
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest { }
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

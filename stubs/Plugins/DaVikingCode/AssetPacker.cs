// Stand-in for DaVikingCode's AssetPacker (not rebuilt): the namespace the game imports; none of its members are called.
namespace DaVikingCode.AssetPacker
{
	public class AssetPacker : UnityEngine.MonoBehaviour
	{
	}
}

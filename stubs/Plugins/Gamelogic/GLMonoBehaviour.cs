// Stand-in for Gamelogic Extensions (not rebuilt): the namespace the game imports; none of its members are called.
namespace Gamelogic.Extensions
{
	public class GLMonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}

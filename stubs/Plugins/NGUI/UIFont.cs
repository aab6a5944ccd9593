// Stand-in for NGUI (not rebuilt): a bitmap font that labels refer to (drawing is blank).
public class UIFont : UnityEngine.MonoBehaviour
{
}

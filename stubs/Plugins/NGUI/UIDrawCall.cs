// Stand-in for NGUI (not rebuilt): only the clipping kinds that panels name; drawing is blank.
public static class UIDrawCall
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

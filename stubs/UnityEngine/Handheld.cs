// Stand-in for the Unity engine (not rebuilt): Handheld (video: blank), Caching (no cache kept).
namespace UnityEngine
{
	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Caching
	{
		public static bool ready => true;
		public static bool compressionEnabled { get; set; } = true;

		public static bool IsVersionCached(string url, int version) => false;
		public static bool CleanCache() => true;
	}
}

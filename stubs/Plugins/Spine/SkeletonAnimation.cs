// Stand-in for Spine's runtime (Spine, Spine.Unity; not rebuilt): a skeleton component that keeps the animation set on each track.
// The game imports both namespaces but calls none of their members.
using System.Collections.Generic;

namespace Spine
{
	public class TrackEntry
	{
		public string Animation { get; internal set; }
		public bool Loop { get; internal set; }
	}

	public class AnimationState
	{
		private readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
			m_Tracks[trackIndex] = new TrackEntry { Animation = animationName, Loop = loop };

		public TrackEntry GetCurrent(int trackIndex) => m_Tracks.TryGetValue(trackIndex, out TrackEntry e) ? e : null;
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : UnityEngine.MonoBehaviour
	{
		public Spine.AnimationState state = new Spine.AnimationState();
	}
}

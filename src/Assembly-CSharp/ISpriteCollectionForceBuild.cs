namespace tk2dRuntime
{
	/// <summary>
	/// Required interface for forced building of sprite collections
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Determine if this sprite collection object uses a particular sprite collection
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		/// <summary>
		/// Forcibly build this object
		/// </summary>
		void ForceBuild();
	}
}

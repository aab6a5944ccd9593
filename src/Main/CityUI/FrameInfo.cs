using System;

/// One frame of a FrameController animation: the sprite to show and whether it is mirrored.
[Serializable]
public class FrameInfo
{
	public int spriteId;
	public bool flip;
}

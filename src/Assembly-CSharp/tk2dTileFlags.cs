/*
 * Tile flags in bits 24 to 26: FlipX is 0x1000000, FlipY 0x2000000 and Rot90 0x4000000.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 1<<24,
	FlipY = 1<<25,
	Rot90 = 1<<26
}

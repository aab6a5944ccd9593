// Stand-in for NGUI (not rebuilt): a sprite drawn in nine slices (drawing is blank).
public class UISlicedSprite : UISprite
{
}

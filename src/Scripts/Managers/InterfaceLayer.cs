/// The GUI layers (scene objects of the same name) that GUIManager puts the HUD parts and info shields into.
public enum InterfaceLayer
{
	TopHudLayer,
	BottomHudLayer,
	LeftHudLayer,
	InfoLayer
}

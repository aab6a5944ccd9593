// Marks an object whose dragging drags a custom draggable panel (the windows set its panel themselves).
public class UICustomDragPanelContents : UIDragPanelContents
{
}

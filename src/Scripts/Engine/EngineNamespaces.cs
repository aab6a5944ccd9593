// Namespaces of the game's engine layer that Scripts/Engine/GUI/Windows/UIMapQuarterWindow.cs imports; none of their types are part of this build.
namespace Engine.GUI.Constructor.UI
{
}

namespace Engine.Test
{
}

// The namespace that Mines/MineGroup.cs names in its usings (it holds no types).
namespace Task
{
}

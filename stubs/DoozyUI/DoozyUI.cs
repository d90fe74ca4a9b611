// Stand-in for the DoozyUI asset's namespace: imported by the game, no type of it used.
namespace DoozyUI
{
	internal static class DoozyUINamespace { }
}

// Stand-in for the Unimgpicker plugin's namespace (Kakera): imported by the game, no type of it used.
namespace Kakera
{
	internal static class KakeraNamespace { }
}

// Stand-in for Kayac's Unity utilities namespace (Kayac): imported by the game, no type of it used.
namespace Kayac
{
	internal static class KayacNamespace { }
}

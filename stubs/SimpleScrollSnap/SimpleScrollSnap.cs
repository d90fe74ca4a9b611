// Stand-in for the Simple Scroll-Snap asset's namespace: imported by the game, no type of it used.
namespace DanielLochner.Assets.SimpleScrollSnap
{
	internal static class SimpleScrollSnapNamespace { }
}

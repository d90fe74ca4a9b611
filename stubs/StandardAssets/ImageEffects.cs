// Stand-in for Unity Standard Assets' image effects namespace: imported by the game, no type of it used.
namespace UnityStandardAssets.ImageEffects
{
	internal static class ImageEffectsNamespace { }
}

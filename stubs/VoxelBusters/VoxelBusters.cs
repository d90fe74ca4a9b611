// Stand-in for VoxelBusters' social features namespace (spelled as the game imports it): no type of it used.
namespace VoxelBusters.SocailFeaturesLibrary
{
	internal static class SocailFeaturesLibraryNamespace { }
}

// Stand-in for the ProCamera2D asset's namespaces: imported by the game, no type of them used.
namespace Com.LuisPedroFonseca.ProCamera2D
{
	internal static class ProCamera2DNamespace { }
}

namespace Com.LuisPedroFonseca.ProCamera2D.TopDownShooter
{
	internal static class TopDownShooterNamespace { }
}

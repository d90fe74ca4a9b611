namespace OptimoveTargeting
{
	/// <summary>
	/// Lobby popup ids used by the targeting offer; 85 opens OptimoveTargetingPopup.
	/// </summary>
	public enum eLobbyPopup
	{
		OPTIMOVE_PLUS_PACK = 85,
	}
}

namespace OptimoveTargeting
{
	/// <summary>
	/// The server's package_type.
	/// </summary>
	public enum ePackageType
	{
		CoinBonus = 1,
	}
}

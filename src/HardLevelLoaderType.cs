/// <summary>
/// Outcome of the hard-level entry shown around the loading screens.
/// </summary>
public enum HardLevelLoaderType
{
	NONE,
	SUCCESSED,
	FAILED,
}

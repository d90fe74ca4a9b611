/// <summary>
/// How a level ended without a clear; sent as the game result's continue_type.
/// </summary>
public enum ContinueType
{
	GAME_FAIL = 1,
	RESTART = 2,
	QUIT = 3,
}

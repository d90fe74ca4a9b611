using UnityEngine.UI;

/// <summary>
/// The moves left in the level and their counter on screen.
/// </summary>
public class MoveManager : Singleton<MoveManager>
{
	protected MoveManager() { }

	public Text moveText;
	public int moveCount;

	/// <summary>
	/// Called once the level has set moveCount: it is the number of moves the level gives.
	/// </summary>
	public void InitMoveCount()
	{
		Singleton<GameManager>.Instance.givenMoveCount = moveCount;
		ShowMoveCount();
	}

	/// <summary>
	/// Spends one move.
	/// </summary>
	public void MoveCount()
	{
		if (moveCount > 0)
		{
			moveCount--;
		}
		GameGlobalData.NUMBER_OF_MOVES_USED++;
		GameGlobalData.remainMoveCount = moveCount;
		ShowMoveCount();
		// Running out outside a turn (the cheat buttons) ends the level at once; a turn in play
		// checks the moves when it has settled.
		if (moveCount == 0 && !GameGlobalData.isCheckingTurn && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY)
		{
			Singleton<GameManager>.Instance.initGames();
		}
	}

	/// <summary>
	/// The five moves bought in the continue popups; play goes on.
	/// </summary>
	public void Add5MoveCountUsingCoin()
	{
		AddMoves(5);
	}

	/// <summary>
	/// The three moves a watched video gives; play goes on.
	/// </summary>
	public void Add3MoveCountWatchAD()
	{
		AddMoves(3);
	}

	public void AddMoves(int count)
	{
		moveCount += count;
		GameGlobalData.remainMoveCount = moveCount;
		ShowMoveCount();
		if (GameGlobalData.INGAME_STATE == GameGlobalData.GAME_FAIL)
		{
			Singleton<GameManager>.Instance.ContinueGame();
		}
	}

	public void ShowMoveCount()
	{
		moveText.text = moveCount.ToString();
	}
}

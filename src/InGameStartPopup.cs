using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Goal slide shown when a level starts: level number, moves and the goals with their counts, as
/// the goal bar shows them. SlideManager opens it, may hang the booster offer under
/// pivotBoosterAD, and closes it after a wait. The _Paper, _Pogo and collect-goal variants are the
/// same popup with their own art.
/// </summary>
public class InGameStartPopup : PopupSingleton<InGameStartPopup>
{
	public GameObject Switch;
	public GameObject Main;
	// Anchor of the booster offer; SlideManager parents the offer here.
	public Transform pivotBoosterAD;
	public Text txtLevel;
	public Text txtMoves;
	public Image[] goalIcons;
	public Text[] goalCounts;

	private bool isClosing;

	public void ShowPopup()
	{
		isClosing = false;
		int level = GameGlobalData.isTreauseLevel ? GameGlobalData.NowPlayTreasureLevel : GameGlobalData.NowPlayLevel;
		txtLevel.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), level);
		txtMoves.text = Singleton<MoveManager>.Instance.moveCount.ToString();

		GoalManager goal = Singleton<GoalManager>.Instance;
		int count = GoalCount(goal);
		Image[] icons = count == 1 ? new[] { goal.col1 } : count == 2 ? new[] { goal.col2_1, goal.col2_2 }
			: count == 3 ? new[] { goal.col3_1, goal.col3_2, goal.col3_3 } : count >= 4 ? new[] { goal.col4_1, goal.col4_2, goal.col4_3, goal.col4_4 } : new Image[0];
		Text[] texts = count == 1 ? new[] { goal.colT1 } : count == 2 ? new[] { goal.colT2_1, goal.colT2_2 }
			: count == 3 ? new[] { goal.colT3_1, goal.colT3_2, goal.colT3_3 } : count >= 4 ? new[] { goal.colT4_1, goal.colT4_2, goal.colT4_3, goal.colT4_4 } : new Text[0];
		for (int i = 0; i < goalIcons.Length; i++)
		{
			bool show = i < icons.Length;
			goalIcons[i].gameObject.SetActive(show);
			goalCounts[i].gameObject.SetActive(show);
			if (show)
			{
				goalIcons[i].sprite = icons[i].sprite;
				goalCounts[i].text = texts[i].text;
			}
		}

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(null);
	}

	/// <summary>
	/// Goal slots in use: collect goals, plus one or two paper goals on a tile level, one on a pogo
	/// level; at most four.
	/// </summary>
	static int GoalCount(GoalManager goal)
	{
		int collect = GameGlobalData.collectList != null ? GameGlobalData.collectList.Count : 0;
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
			return Mathf.Min(4, collect + (goal.whitePaperCount > 0 && goal.colorPaperCount > 0 ? 2 : 1));
		if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
			return 1;
		return Mathf.Min(4, collect);
	}

	/// <summary>
	/// Closes even while the opening tween still runs, since SlideManager closes it on a timer.
	/// </summary>
	public void Close()
	{
		if (isClosing || !Switch.activeSelf)
			return;

		isClosing = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isClosing = false;
		Switch.SetActive(false);
	}
}

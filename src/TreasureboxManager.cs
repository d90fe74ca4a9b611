using System.Collections;
using UnityEngine;

/// <summary>
/// The treasure map's stage: the player's treasure level. After a treasure level is cleared
/// (isClearLevelTbox) the map moves the player on to the next one, isMoveTreasureLevel being set
/// while it moves. A tap on the current stage opens its level popup.
/// </summary>
public class TreasureboxManager : Singleton<TreasureboxManager>
{
	protected TreasureboxManager() { }

	public bool isMoveTreasureLevel;
	public float moveTime = 1.0f;

	public void SetTreasureStage()
	{
		if (GameGlobalData.isClearLevelTbox && !isMoveTreasureLevel)
			StartCoroutine(MoveToNextStage());
	}

	// As the main map does with game_level, the cleared level counts once the move is made.
	IEnumerator MoveToNextStage()
	{
		isMoveTreasureLevel = true;
		yield return new WaitForSeconds(moveTime);
		Singleton<NetworkManager>.Instance.userInfo.game_level_tbox++;
		GameGlobalData.isClearLevelTbox = false;
		isMoveTreasureLevel = false;
	}

	/// <summary>
	/// The current stage's tap queues its level popup, as a level ball does on the main map.
	/// </summary>
	public void OnClickStage()
	{
		if (isMoveTreasureLevel || !GameGlobalData.isTreasureMap
			|| Singleton<NetworkManager>.Instance.userInfo.game_level_tbox > GameConstant.TREASURE_LAST_LEVEL)
			return;

		if (POPUP_DEFINE.IsDisplayed() == false && POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO) == false)
		{
			AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO);
		}
	}
}

using System.Collections;
using UnityEngine;

/// <summary>
/// The treasure map's stage: the treasure level it shows. When the player's treasure level has risen
/// since the map last showed, the map moves on to it, and isMoveTreasureLevel is set while it moves.
/// </summary>
public class TreasureboxManager : Singleton<TreasureboxManager>
{
	protected TreasureboxManager() { }

	public bool isMoveTreasureLevel;
	public int treasureStage;
	public float moveTime = 1.0f;

	public void SetTreasureStage()
	{
		int level = Mathf.Clamp(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox, 1, GameConstant.TREASURE_LAST_LEVEL);

		if (treasureStage != 0 && level > treasureStage && !isMoveTreasureLevel)
		{
			StartCoroutine(MoveToStage(level));
		}
		else if (!isMoveTreasureLevel)
		{
			treasureStage = level;
		}
	}

	IEnumerator MoveToStage(int level)
	{
		isMoveTreasureLevel = true;
		yield return new WaitForSeconds(moveTime);
		treasureStage = level;
		isMoveTreasureLevel = false;
	}
}

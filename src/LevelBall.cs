using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level on the map, spawned into its stage from PoolManager_Stage: the ball picture (locked,
/// open or the trophy earned), the level number with its outline, the hard-level base, and friends'
/// pictures hung under it. Tapping an open level asks the lobby to start it.
/// </summary>
public class LevelBall : MonoBehaviour
{
	public Image imgBall;
	public Text txt;
	// Outlined copy of the number, drawn over txt.
	public Text outline;
	public GameObject goHardLevelBottom;

	public int level;

	public void SetLevel(int newLevel)
	{
		level = newLevel;
		txt.text = newLevel.ToString();
		outline.text = txt.text;
	}

	public void SetActiveLevelBallImage(bool bActive)
	{
		imgBall.gameObject.SetActive(bActive);
	}

	public void SetLevelBallImage(Sprite sprite, Vector2 position)
	{
		imgBall.sprite = sprite;
		imgBall.rectTransform.anchoredPosition = position;
	}

	public void SetActiveHardLevelBottom(bool bActive)
	{
		goHardLevelBottom.SetActive(bActive);
	}

	/// <summary>
	/// Returns the pooled pictures hung under the ball and turns the outline off until it is set up
	/// again.
	/// </summary>
	public void OnDespawn()
	{
		SpawnPool pool = PoolManager.Pools["PoolManager_Stage"];
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.GetChild(i);
			if (pool.IsSpawned(child))
				pool.Despawn(child, pool.transform);
		}
		outline.enabled = false;
	}

	public void OnClick()
	{
		if (Singleton<NetworkManager>.Instance.userInfo == null || level > Singleton<NetworkManager>.Instance.userInfo.game_level)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		GameGlobalData.isChampLeagueLevel = false;
		Singleton<Lobby>.Instance.GameStart(level);
	}
}

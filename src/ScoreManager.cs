using System;
using System.Collections;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level score and its counters on screen: the normal score, or the crystal challenge score.
/// </summary>
public class ScoreManager : Singleton<ScoreManager>
{
	protected ScoreManager() { }

	public Text scoreText;
	public Text txtScoreCrystal;
	public int currentScore;

	public void Init()
	{
		currentScore = 0;
		ShowScore();
	}

	public void AddScore(int score)
	{
		currentScore += score;
		ShowScore();
	}

	void ShowScore()
	{
		scoreText.text = currentScore.ToString();
		txtScoreCrystal.text = currentScore.ToString();
	}

	/// <summary>
	/// The crystal challenge announcement before play; onFinish runs when it is over.
	/// </summary>
	public void ShowChallengeFX(Action onFinish)
	{
		StartCoroutine(ChallengeFX(onFinish));
	}

	IEnumerator ChallengeFX(Action onFinish)
	{
		Transform fx = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Challenge");
		yield return new WaitForSeconds(1.5f);
		if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(fx))
		{
			PoolManager.Pools["PoolManager_GameUI"].Despawn(fx);
		}
		if (onFinish != null)
		{
			onFinish();
		}
	}
}

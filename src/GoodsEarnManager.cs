using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The earning effect: goods are emitted one by one over the total emission time from a start point,
/// drift to a scattered point, then fly to the counter they add to. Each landing lights the counter
/// of its kind (coin, heart or medal) in the current scene, which fades again after the last one.
/// </summary>
public class GoodsEarnManager : Singleton<GoodsEarnManager>
{
	protected GoodsEarnManager() { }

	const float EMISSION_INTERVAL = 0.05f;
	const float MAX_EMISSION_TIME = 1.5f;
	// at scale 1, as the lobby's own coin effects scatter
	const float RADIUS_GOODS_SCATTER = 60.0f;

	private List<Transform> flyingGoods = new List<Transform>();

	/// <summary>
	/// One goods every 0.05 s, and never longer than 1.5 s: 10 goods take 0.5 s.
	/// </summary>
	public float GetTotalEmmisionTime(int count)
	{
		return Mathf.Min(count * EMISSION_INTERVAL, MAX_EMISSION_TIME);
	}

	public void ShowEarnEffect(Transform parent, Goods.Type type, int count, float scale, Vector3 from, Vector3 to, float totalTime, float aroundTime, float moveToTime)
	{
		StartCoroutine(Emit(parent, Resources.Load<Sprite>("Goods/" + type), type, count, scale, from, to, totalTime, aroundTime, moveToTime));
	}

	public void ShowEarnEffect(Transform parent, Sprite sprite, int count, float scale, Vector3 from, Vector3 to, float totalTime, float aroundTime, float moveToTime)
	{
		StartCoroutine(Emit(parent, sprite, Goods.Type.NONE, count, scale, from, to, totalTime, aroundTime, moveToTime));
	}

	/// <summary>
	/// Stops the emission and takes back every goods still flying; their counters are not lit.
	/// </summary>
	public void CancelEarnEffect()
	{
		StopAllCoroutines();
		foreach (Transform goods in flyingGoods)
		{
			if (goods != null)
			{
				goods.DOKill();
				PoolManager.Pools[GameConstant.POOL_GOODS].Despawn(goods, PoolManager.Pools[GameConstant.POOL_GOODS].transform);
			}
		}
		flyingGoods.Clear();
	}

	IEnumerator Emit(Transform parent, Sprite sprite, Goods.Type type, int count, float scale, Vector3 from, Vector3 to, float totalTime, float aroundTime, float moveToTime)
	{
		WaitForSeconds wait = new WaitForSeconds(count > 0 ? totalTime / count : 0f);
		for (int i = 0; i < count; i++)
		{
			Fly(parent, sprite, type, scale, from, to, aroundTime, moveToTime);
			yield return wait;
		}
	}

	void Fly(Transform parent, Sprite sprite, Goods.Type type, float scale, Vector3 from, Vector3 to, float aroundTime, float moveToTime)
	{
		Transform goods = PoolManager.Pools[GameConstant.POOL_GOODS].Spawn(GameConstant.GOODS_PREFAB_COIN);
		goods.SetParent(parent);
		goods.localScale = Vector3.one * scale;
		goods.GetComponent<Image>().sprite = sprite;

		float radius = RADIUS_GOODS_SCATTER * parent.lossyScale.x;
		goods.position = from + (Vector3)(Random.insideUnitCircle * radius);
		Vector3 aroundPos = goods.position + (Vector3)(Random.insideUnitCircle * radius);
		flyingGoods.Add(goods);

		goods.DOMove(aroundPos, aroundTime).SetEase(Ease.InOutQuad).OnComplete(() =>
		{
			goods.DOMove(to, moveToTime).SetEase(Ease.InSine).OnComplete(() => Arrive(goods, type));
		});
	}

	void Arrive(Transform goods, Goods.Type type)
	{
		flyingGoods.Remove(goods);
		PoolManager.Pools[GameConstant.POOL_GOODS].Despawn(goods, PoolManager.Pools[GameConstant.POOL_GOODS].transform);

		bool isLobby = GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE;
		float alpha = Singleton<LocalDataManager>.Instance.var.EarnCoinAlpha;
		if (type == Goods.Type.COIN)
		{
			AudioManager.PlayEffect(SoundCommon.GET_COIN_UI, false);
			if (isLobby)
			{
				Singleton<Lobby>.Instance.CoinAlphaInEffect(alpha);
				Singleton<Lobby>.Instance.CoinAlphaOutEffect();
			}
			else
			{
				Singleton<GamePlay>.Instance.CoinAlphaInEffect(alpha);
				Singleton<GamePlay>.Instance.CoinAlphaOutEffect();
			}
		}
		else if (type == Goods.Type.HEART)
		{
			if (isLobby)
			{
				Singleton<Lobby>.Instance.HeartAlphaInEffect(alpha);
				Singleton<Lobby>.Instance.HeartAlphaOutEffect();
			}
			else
			{
				Singleton<GamePlay>.Instance.HeartAlphaInEffect(alpha);
				Singleton<GamePlay>.Instance.HeartAlphaOutEffect();
			}
		}
		else if (type == Goods.Type.MEDAL && isLobby)
		{
			Singleton<Lobby>.Instance.MedalAlphaInEffect(alpha);
			Singleton<Lobby>.Instance.MedalAlphaOutEffect();
		}
	}
}

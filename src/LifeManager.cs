/*
 * Tracks the player's lives and several timed buffs as Unix-second start ticks saved in
 * PlayerPrefs, and counts down remaining-time values held on NetworkManager and global data.
 * StartLifeManager loads each saved state and then subscribes one callback to every fixed update,
 * which runs all refresh and countdown methods in a set order. Each Refresh method compares the
 * current time with a stored start tick, ends or grants the effect, saves, and returns a formatted
 * countdown. The countdown loops subtract whole seconds from shared fields. Separate coroutine
 * helpers report elapsed whole seconds to callers.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class LifeManager : Singleton<LifeManager>
{
	/// <summary>
	/// Life cap: IsLifeFull and the regeneration branch of RefreshLifeTime compare against it, and
	/// AddLifeMax sets life to it.
	/// </summary>
	private int maxLifeCount = 5;

	/// <summary>
	/// Seconds needed to regenerate one life, so 1200 is one life every 20 minutes.
	/// </summary>
	private int feedHeartTimeSec = 1200;

	/// <summary>
	/// Shared by every Refresh method, so after a fixed-update pass it holds the value from the
	/// last active refresher in the subscription order.
	/// </summary>
	public int restTime;

	public bool isMax;

	public int life = 5;

	/// <summary>
	/// A value of 1 means a free-life window is running; its length is freeFeedTime seconds,
	/// measured from lastLifeTick.
	/// </summary>
	public int isFreeLife;

	public int freeFeedTime;

	public IDisposable LifeTimerDisposable;

	/// <summary>
	/// Unix-second start ticks for the regeneration interval and each buff window; the Load methods
	/// replace these initial values with saved ones.
	/// </summary>
	public int lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

	public int lastMedalTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

	public int lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

	public int lastUFOTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

	public int lastOneMoveTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

	/// <summary>
	/// Cooldown between free coin ads: 14400 seconds, which is 4 hours.
	/// </summary>
	public int adCoinFeedTime = 14400;

	public int AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);

	private int CoinTime;

	public int isMedalBuff;

	public int medalBuffTime = 3600;

	public int isTurtleBuff;

	public int TurtleBuffTime;

	public int isUFOBuff;

	public int UFOBuffTime;

	public int isOneMoveBuff;

	public int OneMoveBuffTime;

	/// <summary>
	/// Raised once by tBoxTimeLoop when the treasure countdown crosses zero; the empty delegate
	/// lets it be invoked with no subscribers.
	/// </summary>
	public Action OnTreasureFinished = delegate
	{
	};

	[Header("STRING_ID")]
	[SerializeField]
	private string strID_Full;

	/// <summary>
	/// True while the ad-coin cooldown is running, and only then does AdCoinTimeRefresh do any
	/// work.
	/// </summary>
	public bool isCoinADWaiting = true;

	/// <summary>
	/// When true, every refresher and countdown returns at once, but AwsChallenge and TickingEvt
	/// keep running.
	/// </summary>
	public bool isPure;

	/// <summary>
	/// Holds fractional seconds for the NetworkManager countdowns and is reset to zero after each
	/// whole-second subtraction.
	/// </summary>
	private float tBoxTime;

	private float freeGachaTime;

	private float costumeChargeTime;

	private float saleTime;

	private float questTime;

	private TimeSpan lifeRemainTimeSpan = default(TimeSpan);

	private TimeSpan medalbuffTimeSpan = default(TimeSpan);

	private TimeSpan turtlebuffTimeSpan = default(TimeSpan);

	private TimeSpan UFObuffTimeSpan = default(TimeSpan);

	private TimeSpan OneMovebuffTimeSpan = default(TimeSpan);

	private TimeSpan CoinRemainTimeSpan = default(TimeSpan);

	/// <summary>
	/// Realtime stamps for AwsChallenge; Awake seeds the previous stamp, so the first measured
	/// interval starts when the object is created.
	/// </summary>
	private float aws_prevTimeSinceStartUp;

	private float aws_nowTimeSinceStartUp;

	public bool initAWSChallenge = false;

	private float aws_elapsedSec = 0f;

	/// <summary>
	/// Realtime stamps and the leftover fraction for TickingEvt; StartLifeManager reseeds the
	/// previous stamp.
	/// </summary>
	private float prevTimeSinceStartUp;

	private float nowTimeSinceStartUp;

	private float elapsedSec = 0f;

	/// <summary>
	/// Receives the number of whole real seconds since the last call, normally 1 but more after a
	/// stall.
	/// </summary>
	public Action<int> OnTicking = delegate
	{
	};

	/// <summary>
	/// Once adCoinFeedTime seconds have passed since AdCoinLifeTick, it ends the cooldown and swaps
	/// the lobby ad buttons if the free-coin panel is visible. Until then it updates the countdown
	/// label. It writes the tick to PlayerPrefs on every call.
	/// </summary>
	private void AdCoinTimeRefresh()
	{
		if (isPure)
		{
			return;
		}
		if (isCoinADWaiting)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			// Integer division is positive only when at least the full cooldown has passed: 14399
			// elapsed gives 0 and keeps waiting, while 14400 gives 1.
			if ((now - AdCoinLifeTick) / adCoinFeedTime > 0)
			{
				AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				isCoinADWaiting = false;
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
				{
					if (PopupSingleton<CoinShopPopup>.Instance.FreeCoinAdObj.activeSelf)
					{
						PopupSingleton<CoinShopPopup>.Instance.GetAdBtnObj.SetActive(true);
						PopupSingleton<CoinShopPopup>.Instance.NoAdBtnObj.SetActive(false);
					}
				}
				else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
				{
				}
				SetAdCoinTime(AdCoinLifeTick);
				return;
			}
			CoinTime = GetFreeCoinRemainTimeSec();
			SetAdCoinTime(AdCoinLifeTick);
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			{
				if (PopupSingleton<CoinShopPopup>.Instance.FreeCoinAdObj.activeSelf)
				{
					PopupSingleton<CoinShopPopup>.Instance.FreeCoinTime.text = MakeTimeString(CoinTime);
				}
			}
			else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
			{
			}
		}
	}

	/// <summary>
	/// Adds unscaled frame time until it passes one second, then subtracts the truncated whole
	/// seconds and drops the fraction. For example, 1.02 subtracts 1 and loses 0.02.
	/// </summary>
	private void tBoxTimeLoop()
	{
		if (isPure)
		{
			return;
		}
		if (NetworkManager.Instance.tBoxRemainTime > 0)
		{
			tBoxTime += Time.unscaledDeltaTime;
			if (tBoxTime > 1f)
			{
				NetworkManager.Instance.tBoxRemainTime -= (int)tBoxTime;
				// This fires only on the tick that reaches zero, because the outer check skips
				// every later call once the value is no longer positive.
				if (NetworkManager.Instance.tBoxRemainTime <= 0)
				{
					UnityEngine.Debug.Log("보물섬 시간 종료 ");
					GameGlobalData.needToTreasureTimeOver = true;
					if (OnTreasureFinished != null)
					{
						OnTreasureFinished();
					}
				}
				tBoxTime = 0f;
			}
		}
	}

	/// <summary>
	/// Same whole-second countdown as tBoxTimeLoop, applied to the free gacha timer, with no action
	/// at zero.
	/// </summary>
	private void FreeGachaTimeLoop()
	{
		if (isPure)
		{
			return;
		}
		if (NetworkManager.Instance.freeGachaRemaintime > 0)
		{
			freeGachaTime += Time.unscaledDeltaTime;
			if (freeGachaTime > 1f)
			{
				NetworkManager.Instance.freeGachaRemaintime -= (int)freeGachaTime;
				if (NetworkManager.Instance.freeGachaRemaintime <= 0)
				{
				}
				freeGachaTime = 0f;
			}
		}
	}

	/// <summary>
	/// Same countdown, applied to the costume charge timer.
	/// </summary>
	private void CostumeChargeTimeLoop()
	{
		if (isPure)
		{
			return;
		}
		if (NetworkManager.Instance.myChargeRemainTime > 0)
		{
			costumeChargeTime += Time.unscaledDeltaTime;
			if (costumeChargeTime > 1f)
			{
				NetworkManager.Instance.myChargeRemainTime -= (int)costumeChargeTime;
				if (NetworkManager.Instance.myChargeRemainTime <= 0)
				{
				}
				costumeChargeTime = 0f;
			}
		}
	}

	/// <summary>
	/// Counts down the coin sale and, when it reaches zero, hides the sale indicator of whichever
	/// scene is current.
	/// </summary>
	private void SaleTime()
	{
		if (isPure)
		{
			return;
		}
		if (NetworkManager.Instance.coinSaleInfo != null && NetworkManager.Instance.coinSaleInfo.remain_time > 0)
		{
			saleTime += Time.unscaledDeltaTime;
			if (saleTime > 1f)
			{
				NetworkManager.Instance.coinSaleInfo.remain_time -= (int)saleTime;
				if (NetworkManager.Instance.coinSaleInfo.remain_time <= 0)
				{
					if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
					{
						Lobby.Instance.SaleTimeObj.SetActive(false);
					}
					else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
					{
						GamePlay.Instance.SaleTimeObj.SetActive(false);
					}
				}
				saleTime = 0f;
			}
		}
	}

	private void Awake()
	{
		aws_prevTimeSinceStartUp = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// A stored ad-coin tick of 0 (the PlayerPrefs default) means no cooldown is pending, so the
	/// tick starts at now. Each call adds a new subscription, so dispose LifeTimerDisposable before
	/// calling it again.
	/// </summary>
	public void StartLifeManager()
	{
		isCoinADWaiting = true;
		AdCoinLifeTick = GetAdCoinTime();
		if (AdCoinLifeTick == 0)
		{
			isCoinADWaiting = false;
			AdCoinLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		}
		LoadLifeData();
		LoadMedalData();
		LoadTurtleData();
		LoadUFOData();
		LoadOneMoveData();
		// Reseeded so the first TickingEvt does not count the time before startup.
		prevTimeSinceStartUp = Time.realtimeSinceStartup;
		// Order matters for restTime: the last active buff refresher in this list decides its
		// final value.
		LifeTimerDisposable = Observable.EveryFixedUpdate().Subscribe(delegate
		{
			AwsChallenge();
			AdCoinTimeRefresh();
			RefreshLifeTime();
			TickingEvt();
			QuestLeftTime();
			SaleTime();
			tBoxTimeLoop();
			RefreshMedalTime();
			RefreshTurtleTime();
			RefreshUFOTime();
			RefreshOneMoveTime();
			FreeGachaTimeLoop();
			CostumeChargeTimeLoop();
		});
	}

	/// <summary>
	/// When the quest countdown reaches zero, it resets it to 86400 seconds (one day) before asking
	/// the server for new quests. This keeps the value positive, so the request is not repeated on
	/// the next tick.
	/// </summary>
	private void QuestLeftTime()
	{
		if (isPure)
		{
			return;
		}
		if (NetworkManager.Instance.questBasicInfo != null && NetworkManager.Instance.questBasicInfo.newQuestRemainTime > 0f)
		{
			questTime += Time.unscaledDeltaTime;
			if (questTime > 1f)
			{
				NetworkManager.Instance.questBasicInfo.newQuestRemainTime -= (int)questTime;
				if (NetworkManager.Instance.questBasicInfo.newQuestRemainTime <= 0f)
				{
					NetworkManager.Instance.questBasicInfo.newQuestRemainTime = 86400f;
					NetworkManager.Instance.AskNewQuestForServer();
					if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
					{
						Lobby.Instance.Complete3QuestsAnimationObj.SetActive(Lobby.Instance.IsQuestActive());
					}
				}
				questTime = 0f;
			}
		}
	}

	/// <summary>
	/// Returns the medal buff's remaining time as text, or empty when the buff is inactive. It ends
	/// the buff once medalBuffTime seconds have passed since lastMedalTick and saves on every call.
	/// </summary>
	public string RefreshMedalTime()
	{
		if (isPure)
		{
			return string.Empty;
		}
		if (isMedalBuff == 1)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			if ((now - lastMedalTick) / medalBuffTime > 0)
			{
				isMedalBuff = 0;
				lastMedalTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			restTime = GetMedalRemainTimeSec();
			SavemedalData();
			return MakeTimeString(restTime);
		}
		return string.Empty;
	}

	/// <summary>
	/// Ends the turtle buff at once and restarts its tick.
	/// </summary>
	public void initTurtleBuff()
	{
		isTurtleBuff = 0;
		lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		SaveTurtleData();
	}

	/// <summary>
	/// Works like RefreshMedalTime for the turtle buff. Because it divides by TurtleBuffTime, that
	/// value must be nonzero while isTurtleBuff is 1.
	/// </summary>
	public string RefreshTurtleTime()
	{
		if (isPure)
		{
			return string.Empty;
		}
		if (isTurtleBuff == 1)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			if ((now - lastTurtleTick) / TurtleBuffTime > 0)
			{
				isTurtleBuff = 0;
				lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			restTime = GetTurtleRemainTimeSec();
			SaveTurtleData();
			return MakeTimeString(restTime);
		}
		return string.Empty;
	}

	/// <summary>
	/// Works like RefreshMedalTime for the UFO buff, with the same nonzero-duration requirement on
	/// UFOBuffTime.
	/// </summary>
	public string RefreshUFOTime()
	{
		if (isPure)
		{
			return string.Empty;
		}
		if (isUFOBuff == 1)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			if ((now - lastUFOTick) / UFOBuffTime > 0)
			{
				isUFOBuff = 0;
				lastUFOTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			restTime = GetUFORemainTimeSec();
			SaveUFOData();
			return MakeTimeString(restTime);
		}
		return string.Empty;
	}

	/// <summary>
	/// Works like RefreshMedalTime, but expiry also resets the worn costume item to 0.
	/// </summary>
	public string RefreshOneMoveTime()
	{
		if (isPure)
		{
			return string.Empty;
		}
		if (isOneMoveBuff == 1)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			if ((now - lastOneMoveTick) / OneMoveBuffTime > 0)
			{
				isOneMoveBuff = 0;
				LocalDataManager.Instance.SetCostumeWearItem(0);
				lastOneMoveTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			restTime = GetOneMoveRemainTimeSec();
			SaveOneMoveData();
			return MakeTimeString(restTime);
		}
		return string.Empty;
	}

	/// <summary>
	/// There are three branches. During a free-life window it refills to 5 when the window ends.
	/// Below the cap it grants regenerated lives. At or above the cap it returns the localized
	/// full-lives string.
	/// </summary>
	public string RefreshLifeTime()
	{
		if (isPure)
		{
			return string.Empty;
		}
		if (isFreeLife == 1)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			if ((now - lastLifeTick) / freeFeedTime > 0)
			{
				life = 5;
				isFreeLife = 0;
				lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
				// Costume items 10, 11 and 12 are taken off when the free-life window ends.
				if (LocalDataManager.Instance.GetCostumeWearItem() == 10 || LocalDataManager.Instance.GetCostumeWearItem() == 11 || LocalDataManager.Instance.GetCostumeWearItem() == 12)
				{
					LocalDataManager.Instance.SetCostumeWearItem(0);
				}
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
				{
					// The first event argument is 1 in game and 0 in the lobby; nothing is sent at
					// game level 0.
					if (LocalDataManager.Instance.GetGameLevel() != 0)
					{
						FacebookManager.Instance.SendAppEventFreeLife(1, "NULL", LocalDataManager.Instance.GetGameLevel().ToString());
					}
					LocalDataManager.Instance.SetFreeLifeUp(0);
				}
				else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
				{
					if (LocalDataManager.Instance.GetGameLevel() != 0)
					{
						FacebookManager.Instance.SendAppEventFreeLife(0, "NULL", LocalDataManager.Instance.GetGameLevel().ToString());
					}
					LocalDataManager.Instance.SetFreeLifeUp(0);
				}
			}
			restTime = GetFreeLifeRemainTimeSec();
			SaveLifeData();
			return MakeTimeString(restTime);
		}
		if (GetCurrentHeartCount() < maxLifeCount)
		{
			int now = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			// Whole intervals elapsed: 2500 seconds since the tick gives 2 lives, which are
			// clamped to at most 5.
			int earnedLives = (now - lastLifeTick) / feedHeartTimeSec;
			if (earnedLives > 0)
			{
				life = Mathf.Clamp(life + earnedLives, 0, 5);
				// The tick restarts at now, so the leftover 100 seconds in that example do not
				// carry into the next interval.
				lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			restTime = GetLifeRemainTimeSec();
			SaveLifeData();
			return MakeTimeString(restTime);
		}
		return LocaleManager.Instance.GetStr(strID_Full);
	}

	public int GetAdCoinTime()
	{
		// A result of 0 means no ad cooldown was stored; the key string is used as written.
		return PlayerPrefs.GetInt("Ad_Coin_Tiem", 0);
	}

	public void SetAdCoinTime(int time)
	{
		PlayerPrefs.SetInt("Ad_Coin_Tiem", time);
	}

	public bool IsLifeFull()
	{
		return GetCurrentHeartCount() >= maxLifeCount;
	}

	public void InitLifeTick()
	{
		// Clears the free-life duration and restarts the life tick.
		freeFeedTime = 0;
		lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		SaveLifeData();
	}

	public void InitMedalTick()
	{
		lastMedalTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		SavemedalData();
	}

	/// <summary>
	/// These Init methods set the duration to 0 and restart the tick, so the matching buff must not
	/// be active with that duration.
	/// </summary>
	public void InitTurtleTick()
	{
		TurtleBuffTime = 0;
		lastTurtleTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		SaveTurtleData();
	}

	public void InitUFOTick()
	{
		UFOBuffTime = 0;
		lastUFOTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		SaveUFOData();
	}

	public void InitOneMoveTick()
	{
		OneMoveBuffTime = 0;
		lastOneMoveTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
		SaveOneMoveData();
	}

	/// <summary>
	/// Nothing happens at 0 lives. When dropping from full, it restarts the tick, because
	/// regeneration is only measured while life is below the cap and the old tick could be stale.
	/// </summary>
	public void DecreaseLife()
	{
		if (life > 0)
		{
			if (life == maxLifeCount)
			{
				lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			life--;
			SaveLifeData();
		}
	}

	/// <summary>
	/// The regeneration interval minus the seconds since lastLifeTick, floored at 0: a tick 300
	/// seconds old gives 900.
	/// </summary>
	public int GetLifeRemainTimeSec()
	{
		lifeRemainTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastLifeTick);
		return Mathf.Max(0, feedHeartTimeSec - (int)lifeRemainTimeSpan.TotalSeconds);
	}

	/// <summary>
	/// Remaining seconds of the free-life window, measured from the same lastLifeTick as
	/// regeneration.
	/// </summary>
	public int GetFreeLifeRemainTimeSec()
	{
		lifeRemainTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastLifeTick);
		return Mathf.Max(0, freeFeedTime - (int)lifeRemainTimeSpan.TotalSeconds);
	}

	public int GetMedalRemainTimeSec()
	{
		medalbuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastMedalTick);
		return Mathf.Max(0, medalBuffTime - (int)medalbuffTimeSpan.TotalSeconds);
	}

	public int GetTurtleRemainTimeSec()
	{
		turtlebuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastTurtleTick);
		return Mathf.Max(0, TurtleBuffTime - (int)turtlebuffTimeSpan.TotalSeconds);
	}

	public int GetUFORemainTimeSec()
	{
		UFObuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastUFOTick);
		return Mathf.Max(0, UFOBuffTime - (int)UFObuffTimeSpan.TotalSeconds);
	}

	public int GetOneMoveRemainTimeSec()
	{
		OneMovebuffTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(lastOneMoveTick);
		return Mathf.Max(0, OneMoveBuffTime - (int)OneMovebuffTimeSpan.TotalSeconds);
	}

	public int GetFreeCoinRemainTimeSec()
	{
		CoinRemainTimeSpan = DateTime.UtcNow - GameUtils.UnixTimeStampToDateTime(AdCoinLifeTick);
		return Mathf.Max(0, adCoinFeedTime - (int)CoinRemainTimeSpan.TotalSeconds);
	}

	/// <summary>
	/// 3600 seconds or more gives unpadded hours, so 3725 becomes "1:02:05"; less gives minutes and
	/// seconds, so 125 becomes "02:05".
	/// </summary>
	public string MakeTimeString(int restTime)
	{
		if (restTime >= 3600)
		{
			int hours = restTime / 60 / 60;
			int minutes = (restTime - 3600 * hours) / 60;
			int seconds = restTime % 60;
			return hours + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
		}
		int wholeMinutes = restTime / 60;
		int restSeconds = restTime % 60;
		return wholeMinutes.ToString("D2") + ":" + restSeconds.ToString("D2");
	}

	public void SetLastHeartTime(DateTime date)
	{
		// Stores DateTime ticks as a string, separate from the Unix-second HeartTick key.
		PlayerPrefs.SetString("LastHeartTime", date.Ticks.ToString());
	}

	public void SetLastUnlimitHeartTime(DateTime date)
	{
		PlayerPrefs.SetString("LastHeartUnlimitTime", date.Ticks.ToString());
	}

	public int GetCurrentHeartCount()
	{
		return life;
	}

	/// <summary>
	/// Does nothing during a free-life window. At 5 or more it calls AddLifeMax instead, which also
	/// brings a count above 5 back down to maxLifeCount.
	/// </summary>
	public void AddLife1()
	{
		if (isFreeLife == 1)
		{
			return;
		}
		if (life < 5)
		{
			life++;
		}
		else
		{
			AddLifeMax();
			return;
		}
		SaveLifeData();
	}

	public void AddLifeMax()
	{
		life = maxLifeCount;
		SaveLifeData();
		SetLastHeartTime(DateTime.UtcNow);
	}

	/// <summary>
	/// Adds without clamping, so life can exceed maxLifeCount, and RefreshLifeTime then returns the
	/// full string.
	/// </summary>
	public void Add3Life_Welrolin(int lifeCnt)
	{
		life += lifeCnt;
		SaveLifeData();
	}

	/// <summary>
	/// Same as DecreaseLife, except it does nothing during a free-life window and logs a funnel
	/// event when the last life is used.
	/// </summary>
	public void RemoveOneLife()
	{
		if (isFreeLife == 1)
		{
			return;
		}
		if (life > 0)
		{
			if (life == maxLifeCount)
			{
				lastLifeTick = GameUtils.ConvertToTimestamp(DateTime.UtcNow);
			}
			life--;
			if (life == 0)
			{
				FacebookManager.Instance.SendAppEventInitialLaunchFunnel("81. No More Lives", InitialLaunchFunnelParameter.Null, 0);
			}
			SaveLifeData();
		}
	}

	/// <summary>
	/// Defaults to full life and a tick of now. Either branch runs RefreshLifeTime, so lives
	/// regenerated while the app was closed are applied at once.
	/// </summary>
	public void LoadLifeData()
	{
		life = PlayerPrefs.GetInt("HeartCount", maxLifeCount);
		lastLifeTick = PlayerPrefs.GetInt("HeartTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
		isFreeLife = PlayerPrefs.GetInt("FreeLifeAble", 0);
		freeFeedTime = PlayerPrefs.GetInt("FreeFeedTime", 0);
		if (lastLifeTick > GameUtils.ConvertToTimestamp(DateTime.UtcNow))
		{
			RefreshLifeTime();
		}
		else
		{
			RefreshLifeTime();
		}
	}

	/// <summary>
	/// The medal duration defaults to 3600 seconds, while the turtle, UFO and one-move durations
	/// default to 0.
	/// </summary>
	public void LoadMedalData()
	{
		lastMedalTick = PlayerPrefs.GetInt("lastMedalTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
		isMedalBuff = PlayerPrefs.GetInt("isMedalBuff", 0);
		medalBuffTime = PlayerPrefs.GetInt("medalBuffTime", 3600);
	}

	public void LoadTurtleData()
	{
		lastTurtleTick = PlayerPrefs.GetInt("lastTurtleTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
		isTurtleBuff = PlayerPrefs.GetInt("isTurtleBuff", 0);
		TurtleBuffTime = PlayerPrefs.GetInt("TurtleBuffTime", 0);
	}

	public void LoadUFOData()
	{
		lastUFOTick = PlayerPrefs.GetInt("lastUFOTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
		isUFOBuff = PlayerPrefs.GetInt("isUFOBuff", 0);
		UFOBuffTime = PlayerPrefs.GetInt("UFOBuffTime", 0);
	}

	public void LoadOneMoveData()
	{
		lastOneMoveTick = PlayerPrefs.GetInt("lastOneMoveTick", GameUtils.ConvertToTimestamp(DateTime.UtcNow));
		isOneMoveBuff = PlayerPrefs.GetInt("isOneMoveBuff", 0);
		OneMoveBuffTime = PlayerPrefs.GetInt("OneMoveBuffTime", 0);
	}

	public void SavemedalData()
	{
		PlayerPrefs.SetInt("lastMedalTick", lastMedalTick);
		PlayerPrefs.SetInt("isMedalBuff", isMedalBuff);
		PlayerPrefs.SetInt("medalBuffTime", medalBuffTime);
	}

	public void SaveTurtleData()
	{
		PlayerPrefs.SetInt("lastTurtleTick", lastTurtleTick);
		PlayerPrefs.SetInt("isTurtleBuff", isTurtleBuff);
		PlayerPrefs.SetInt("TurtleBuffTime", TurtleBuffTime);
	}

	public void SaveUFOData()
	{
		PlayerPrefs.SetInt("lastUFOTick", lastUFOTick);
		PlayerPrefs.SetInt("isUFOBuff", isUFOBuff);
		PlayerPrefs.SetInt("UFOBuffTime", UFOBuffTime);
	}

	public void SaveOneMoveData()
	{
		PlayerPrefs.SetInt("lastOneMoveTick", lastOneMoveTick);
		PlayerPrefs.SetInt("isOneMoveBuff", isOneMoveBuff);
		PlayerPrefs.SetInt("OneMoveBuffTime", OneMoveBuffTime);
	}

	/// <summary>
	/// Writes every life field together, so the count, tick, free-life flag and duration stay
	/// consistent in storage.
	/// </summary>
	public void SaveLifeData()
	{
		PlayerPrefs.SetInt("HeartCount", life);
		PlayerPrefs.SetInt("HeartTick", lastLifeTick);
		PlayerPrefs.SetInt("FreeLifeAble", isFreeLife);
		PlayerPrefs.SetInt("FreeFeedTime", freeFeedTime);
	}

	/// <summary>
	/// Uses real time, so time scale has no effect. While gated off, the previous stamp is not
	/// updated, so the first pass after enabling includes the whole gap.
	/// </summary>
	private void AwsChallenge()
	{
		if (!initAWSChallenge)
		{
			return;
		}
		if (GameGlobalData.awsChallengeInfo == null)
		{
			return;
		}
		aws_nowTimeSinceStartUp = Time.realtimeSinceStartup;
		aws_elapsedSec += aws_nowTimeSinceStartUp - aws_prevTimeSinceStartUp;
		aws_prevTimeSinceStartUp = aws_nowTimeSinceStartUp;
		if (aws_elapsedSec >= 1f)
		{
			// Subtracts whole seconds and keeps the fraction: 2.3 elapsed subtracts 2 and carries
			// 0.3.
			int wholeSeconds = (int)Mathf.Floor(aws_elapsedSec);
			aws_elapsedSec %= 1f;
			GameGlobalData.awsChallengeInfo.remain_time.Value -= wholeSeconds;
		}
	}

	/// <summary>
	/// Works the same way as AwsChallenge, but reports the whole seconds to OnTicking instead of a
	/// shared value.
	/// </summary>
	private void TickingEvt()
	{
		nowTimeSinceStartUp = Time.realtimeSinceStartup;
		elapsedSec += nowTimeSinceStartUp - prevTimeSinceStartUp;
		prevTimeSinceStartUp = nowTimeSinceStartUp;
		if (elapsedSec >= 1f)
		{
			int wholeSeconds = (int)Mathf.Floor(elapsedSec);
			elapsedSec %= 1f;
			OnTicking(wholeSeconds);
		}
	}

	/// <summary>
	/// The returned handle is what KillTimer needs to stop this timer.
	/// </summary>
	public Coroutine CreateTimer(Action<int> OnTick)
	{
		Coroutine result = StartCoroutine(tickTimer(OnTick));
		return result;
	}

	public void KillTimer(Coroutine timer)
	{
		if (timer != null)
		{
			StopCoroutine(timer);
		}
	}

	/// <summary>
	/// Checks before yielding, so the first report comes on a later frame. It then carries the
	/// fraction, so a 2.4-second frame reports 2 and keeps 0.4.
	/// </summary>
	private IEnumerator tickTimer(Action<int> OnTick)
	{
		float nowSinceStartupInSec = Time.realtimeSinceStartup;
		float elapsedTimeInSec = 0f;
		float prevSinceStartUpInSec = nowSinceStartupInSec;
		int sec = 0;
		while (true)
		{
			if (elapsedTimeInSec >= 1f)
			{
				sec = (int)Mathf.Floor(elapsedTimeInSec);
				elapsedTimeInSec %= 1f;
				OnTick(sec);
			}
			yield return null;
			nowSinceStartupInSec = Time.realtimeSinceStartup;
			elapsedTimeInSec += nowSinceStartupInSec - prevSinceStartUpInSec;
			prevSinceStartUpInSec = nowSinceStartupInSec;
		}
	}

	/// <summary>
	/// Stops any running app-event timer first, so the shared static field only ever tracks one
	/// coroutine.
	/// </summary>
	public void CreateAppEventTimer()
	{
		DestroyAppEventTimer();
		AppEventGlobalData.coroutineTimer = StartCoroutine(timerAppEvent());
	}

	/// <summary>
	/// The elapsed time is reset only when a timer was running.
	/// </summary>
	public void DestroyAppEventTimer()
	{
		if (AppEventGlobalData.coroutineTimer != null)
		{
			StopCoroutine(AppEventGlobalData.coroutineTimer);
			AppEventGlobalData.coroutineTimer = null;
			AppEventGlobalData.elapsedTime = 0f;
		}
	}

	/// <summary>
	/// Uses scaled Time.deltaTime, unlike the other timers here, so pausing time scale pauses this
	/// count.
	/// </summary>
	private IEnumerator timerAppEvent()
	{
		AppEventGlobalData.elapsedTime = 0f;
		while (true)
		{
			yield return null;
			AppEventGlobalData.elapsedTime += Time.deltaTime;
		}
	}
}

/*
 * Shows a single-claim welcome-back reward popup and applies its rewards locally when Claim is
 * pressed. ShowPopup builds the UI once, chooses one of two reward layouts from
 * NetworkManager.welcomeback and plays a show tween. isTween stays set until that tween reports
 * completion, so Claim and Close do nothing meanwhile. Claim sends the request, adds buff time
 * through LifeManager, sends an app event tagged "D4~6" and closes through the close tween, whose
 * callback resets the popup state and the blocker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;

public class WelcomeBackPopup : PopupSingleton<WelcomeBackPopup>
{
	[SerializeField]
	private float closeDelay = 2.0f;

	protected WelcomeBackPopup() {}

	private static readonly string uiPrefabName = "Popup_WelcomBack";

	[SerializeField] private GameObject Switch;
	private UIWelcomebackPopup ui = null;
	private bool isTween;

	public void ShowPopup()
	{
		// Here isTween is set only after setup succeeds; a null ui after InitPopup means the build
		// failed and OnCloseTweenCompleted has already run.
		if(isTween) return;

		POPUP_DEFINE.POPUP_STATE = 65;

		InitPopup();
		if(ui == null) return;

		Switch.SetActive(true);
		GameUtils.ShowPopupBlocker(true);

		isTween = true;
		ui.Tween.ShowPopup( OnShowTweenCompleted );
	}

	private bool CreatePopup()
	{
		if(ui != null) return true;

		var go = AssetManager.LoadUI(uiPrefabName);

		if(go != null)
		{
			ui = UnityEngine.Object.Instantiate<GameObject>(go).GetComponent<UIWelcomebackPopup>();

			// Assigning transform.parent keeps the world position, which the next two lines reset
			// to the parent's origin and unit scale.
			ui.transform.parent = Switch.transform;
			ui.transform.localPosition = UnityEngine.Vector3.zero;
			ui.transform.localScale = UnityEngine.Vector3.one;
			return true;
		}

		Debug.LogError("[TP Popup] Create Popup failed!! - " + uiPrefabName);
		return false;
	}

	private void InitPopup()
	{
		if( !CreatePopup() )
		{
			OnCloseTweenCompleted();
			return;
		}

		// Exactly one layout is active: the first when reward_2 is zero, the second otherwise.
		ui.SetActiveReward1(NetworkManager.Instance.welcomeback.reward_2 == 0);
		ui.SetActiveReward2(NetworkManager.Instance.welcomeback.reward_2 != 0);

		ui.BtnClaim.OnClickAsObservable().First().Subscribe(_=> OnClickClaim() );
	}
	

	private void OnClickClaim()
	{
		if(isTween) return;
		isTween = true;

		// The server reply is only logged; the rewards below are applied right away without
		// waiting for it.
		NetworkManager.Instance.ReqSetWelcomebackReward()
		.Subscribe( (a)=> 
		{ 
			Debug.Log(a);
		});

		rewardProcess(NetworkManager.Instance.welcomeback.reward_1, NetworkManager.Instance.welcomeback.reward_1_num);
		rewardProcess(NetworkManager.Instance.welcomeback.reward_2, NetworkManager.Instance.welcomeback.reward_2_num);

		SendAppEvent();

		// isTween is cleared so that Close's guard lets the close tween start.
		isTween = false;
		Close();
	}

	/// <summary>
	/// Applies one reward to LifeManager; iid 0 and any iid other than 10 and 17 change nothing
	/// here.
	/// </summary>
	private void rewardProcess(int iid, int count)
	{
		if(iid == 0) return;
		if(iid == 10)
		{
			// When isFreeLife is already 1, count extends freeFeedTime; otherwise the tick is
			// reset and the flag set first, and count is still added to the existing value.
			if(LifeManager.Instance.isFreeLife == 1)
			{
				LifeManager.Instance.freeFeedTime += count;
			}
			else
			{
				LifeManager.Instance.InitLifeTick();
				LifeManager.Instance.isFreeLife = 1;				
				LifeManager.Instance.freeFeedTime += count;
			}
		}
		else if(iid == 17)
		{
			// An active turtle buff is extended by count, while a new one is set to count: with 30
			// left and count 60, an active buff reaches 90 and an inactive one starts at 60.
			if(LifeManager.Instance.isTurtleBuff == 1)
			{
				LifeManager.Instance.TurtleBuffTime += count;
			}
			else
			{
				LifeManager.Instance.isTurtleBuff = 1;				
				LifeManager.Instance.InitTurtleTick();
				LifeManager.Instance.TurtleBuffTime = count;
			}
		}
	}


	private void SendAppEvent()
	{
		Dictionary<string, object> dicParams = new Dictionary<string, object>();

		AppEventParam.AppEventParameters.SetParam(dicParams, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_APP_VERSION);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.DID_PLAYER_EVER_PAY);

		// 이 이벤트가 발생하는 ENTRY PROMPT의 타입
		dicParams["WELCOMEBACK_REWARD_TYPE"] = "D4~6";

		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLATFORM);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);

		FacebookManager.Instance.SendAppEvent("WELCOMEBACK_REWARD_RECEIVED_M", 0f, dicParams);
	}

	/// <summary>
	/// Runs when the show tween ends, which is when Claim and Close start to respond.
	/// </summary>
	private void OnShowTweenCompleted()
	{
		isTween = false;
	}


	public void Close()
	{
		if(isTween) return;
		
		isTween = true;

		ui.Tween.ClosePopup( OnCloseTweenCompleted );
	}

	/// <summary>
	/// Callback of the close tween and of a failed InitPopup: resets the popup state, hides the
	/// root and hides the blocker when POPUP_DEFINE.IsEmpty() is true.
	/// </summary>
	private void OnCloseTweenCompleted()
	{
		// Clear
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Switch.SetActive(false);

		// PopupBlocker 처리
		if(POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}

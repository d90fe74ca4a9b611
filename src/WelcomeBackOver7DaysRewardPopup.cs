/*
 * Runs the over-seven-days welcome-back reward box: it shows the day's rewards inside a box
 * effect, plays an open animation on tap, then claims the reward from the server and grants it
 * locally. ShowPopup sets the popup state and calls InitPopup, which builds the UI once, reads the
 * reward info and lets InitRewardBoxUI pick a five- or seven-reward effect and wire one-shot tap
 * and claim buttons. The tap starts RewardBoxOpenProcess, which shows the claim button only after
 * the animator has left its starting state and a fixed delay has passed. A failed claim closes at
 * once; a successful one grants items, sends an app event, sets the inform popup's
 * completion-effect flag and closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;

public class WelcomeBackOver7DaysRewardPopup : PopupSingleton<WelcomeBackOver7DaysRewardPopup>
{
	protected WelcomeBackOver7DaysRewardPopup() {}

	private static int popupID = 74;

	private static readonly string prefabWelcomebackBox = "Popup_WelcomeBack_Box";
	private static readonly string prefabFX_BoxOpen_5 = "FX_WelcomeBoxOpenA"; // 보상 5개
	private static readonly string prefabFX_BoxOpen_7 = "FX_WelcomeBoxOpenB"; // 보상 7개

	[SerializeField] private GameObject Switch;

	private int nowRewardDay = -1;

	bool isTween = false;

	private WelcomebackRewardInfo rewardInfo;
	private RewardInfo nowRewardInfo;
	private UIWelcomeback7DaysBox uiBox;

	private Animator animatorBox;
	private GameObject goBoxOpenFX;

	private readonly float playTime_FX_WelcomeBoxIdle = 1.5f;
	/// <summary>
	/// Seconds RewardBoxOpenProcess waits after the animator enters its new state before the claim
	/// button appears.
	/// </summary>
	private readonly float playTime_FX_WelcomeBoxOpened = 1.0f;



	public void ShowPopup()
	{
		if(isTween) return;

		isTween = true;
		POPUP_DEFINE.POPUP_STATE = popupID;

		InitPopup();
		// Both failure paths in InitPopup reset POPUP_STATE to 0 through OnCloseTweenCompleted, so
		// a changed state means setup failed; isTween has already been cleared there and the popup
		// stays hidden.
		if(POPUP_DEFINE.POPUP_STATE != popupID) return;

		Switch.SetActive(true);
		GameUtils.ShowPopupBlocker(true);

		isTween = false;
	}


	private void InitPopup()
	{
		if(!CreateWelcombackBoxUI())
		{
			OnCloseTweenCompleted();
			return;
		}

		// 서버 설정에 정의된 시간을 벗어나지 않았다면 평소처럼 진행
		if( !NetworkManager.Instance.TryToGetWelcomeOver7Days(ref rewardInfo) )
		{
			OnCloseTweenCompleted();
			return;
		}		

		// The shown rewards, the granted items and the app event tag all come from this day's
		// entry.
		nowRewardDay = rewardInfo.days_num;
		nowRewardInfo = rewardInfo.rewardInfo.Find(item => item.days == nowRewardDay);

		InitRewardBoxUI();
	}
	
	public void Close()
	{
		if(isTween)
		{
			return;
		}
		
		isTween = true;
		OnCloseTweenCompleted();
	}

	/// <summary>
	/// Called by Close and by the failure paths of InitPopup and OnClaimResult; it clears isTween
	/// itself, so the failure paths do not pass through Close's guard.
	/// </summary>
	private void OnCloseTweenCompleted()
	{
		// Clear
		POPUP_DEFINE.POPUP_STATE = 0;
		isTween = false;
		Switch.SetActive(false);

		// PopupBlocker가 필요 없으면 사라지게
		if(POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}


	#region Create UIs
	/// <summary>
	/// The UI is built once and reused; zeroed offsets put the RectTransform's edges exactly on its
	/// anchors under Switch.
	/// </summary>
	private bool CreateWelcombackBoxUI()
	{
		if(uiBox != null) return true;

		uiBox = GameUtils.CreateUI<UIWelcomeback7DaysBox>(prefabWelcomebackBox);

		if(uiBox == null) return false;

		uiBox.transform.SetParent(Switch.transform);
		uiBox.transform.localPosition = Vector3.zero;
		uiBox.transform.localScale = Vector3.one;

		RectTransform rect = uiBox.GetComponent<RectTransform>();
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;

		return true;
	}

	private void InitRewardBoxUI()
	{
		// 7번째 보상이 비어 있으면 5개 상태, 아니라면 7개 상태로 보상 상자 보여줌
		int rewardCount;
		if(nowRewardInfo.reward_7 == 0)
		{
			rewardCount = 5;
			goBoxOpenFX = GameUtils.CreateFX(prefabFX_BoxOpen_5);
		}
		else
		{
			rewardCount = 7;
			goBoxOpenFX = GameUtils.CreateFX(prefabFX_BoxOpen_7);
		}
		// The effect is created anew on every setup; animatorBox is read from it, and
		// RewardBoxOpenProcess drives that animator.
		if(goBoxOpenFX != null)
		{
			goBoxOpenFX.transform.SetParent(uiBox.FxPivot);
			goBoxOpenFX.transform.localPosition = Vector3.zero;
			goBoxOpenFX.transform.localScale = Vector3.one;

			animatorBox = goBoxOpenFX.GetComponent<Animator>(); // 상자 오픈 시 사용하는 애니메이션
		}

		// 상자 상태에서 표시하는 보상
		FXWelcomebackRewardBox fxWelcomebackRewardBox = goBoxOpenFX.GetComponent<FXWelcomebackRewardBox>();
		SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[0], nowRewardInfo.reward_1, nowRewardInfo.reward_1_num );
		SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[1], nowRewardInfo.reward_2, nowRewardInfo.reward_2_num );
		SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[2], nowRewardInfo.reward_3, nowRewardInfo.reward_3_num );
		SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[3], nowRewardInfo.reward_4, nowRewardInfo.reward_4_num );
		SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[4], nowRewardInfo.reward_5, nowRewardInfo.reward_5_num );
		// Slots six and seven are filled only when the day has seven rewards and the effect offers
		// seven pairs; otherwise only the first five pairs are set.
		if(rewardCount == 7 && fxWelcomebackRewardBox.listImgTxtPair.Count == 7)
		{
			SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[5], nowRewardInfo.reward_6, nowRewardInfo.reward_6_num );
			SetIconAndDesc( fxWelcomebackRewardBox.listImgTxtPair[6], nowRewardInfo.reward_7, nowRewardInfo.reward_7_num );
		}


		// Button 연결
		uiBox.BtnTapToOpen.OnClickAsObservable().First().Subscribe(_=> OnTapToOpenClick());
		// The tap button starts visible and the claim button hidden; RewardBoxOpenProcess turns
		// the claim button on once the box has opened.
		uiBox.SetActiveBtnTapToOpen(true);

		uiBox.BtnClaim.OnClickAsObservable().First().Subscribe(_=> OnClaimClick() );
		uiBox.SetActiveBtnClaim(false);
	}


	/// <summary>
	/// Fills one reward slot: the icon and count text always, and the lock icon plus unlock level
	/// text when GameUtils.IsItemLocked reports the item as locked. Example: a locked item whose
	/// NetworkManager.itemList entry has unlock_level 12 shows "LV 12"; for an unlocked item the
	/// lock icon is hidden and the level text is left as it was.
	/// </summary>
	private void SetIconAndDesc(ImageTextPair pair, int iid, int count)
	{
		pair.imgIcon.sprite = GameUtils.GetItemIcon(iid);
		pair.txtCount.text = GameUtils.RewardCountToString(count);

		bool locked = false;
		int unlockLV = 0;
		locked = GameUtils.IsItemLocked(iid);
		if(locked)
		{
			unlockLV = NetworkManager.Instance.itemList.Find(item => item.iid == iid).unlock_level;
		}
		pair.goLockIcon.SetActive(locked);
		if(locked)
		{
			pair.txtUnlockLV.text = string.Format("LV {0}", unlockLV);
		}
	}

	#endregion

	#region Tap animation
	private void OnTapToOpenClick()
	{
		// The tap button is hidden before the coroutine starts, so one tap starts one open
		// sequence.
		uiBox.SetActiveBtnTapToOpen(false);

		StartCoroutine( RewardBoxOpenProcess() );
	}

	private IEnumerator RewardBoxOpenProcess()
	{
		// 박스 오픈 애니메이션 호출 및 IDLE 상태일 때까지 대기
		AnimatorStateInfo currentAnimatorState = animatorBox.GetCurrentAnimatorStateInfo(0);
		int idleNameHash = currentAnimatorState.shortNameHash; // IDLE 상태의 애니메이션 Hash
		int newNameHash = idleNameHash; // Open 애니메이션 시작 시, 먼저 Idle 상태 Hash값을 가져와 Open 계산 시 대기 Loop을 빠져나갈 것.
		animatorBox.SetTrigger("Claim");

		// Polls once per frame; the loop ends on the first frame the current state on layer 0 has
		// a different short name hash from the one read before the trigger, and keeps waiting
		// while it does not.
		while(newNameHash == idleNameHash)
		{
			yield return null;
			newNameHash = animatorBox.GetCurrentAnimatorStateInfo(0).shortNameHash; // OPEN 상태의 애니메이션 Hash
		}

		AudioManager.PlayEffect(SoundCommon.WELCOMEBACK_BOX_OPEN);
		yield return new WaitForSeconds(playTime_FX_WelcomeBoxOpened);

		uiBox.SetActiveBtnClaim(true);
	}

	private void OnClaimClick()
	{
		// The loading overlay stays up until OnClaimResult hides it, for either result.
		NetworkManager.Instance.ShowLoadingAnimation(true, true);
		NetworkManager.Instance.SendClaimWelcomebackOver7Days(OnClaimResult);
	}

	private void OnClaimResult(bool result)
	{
		NetworkManager.Instance.ShowLoadingAnimation(false, false);

		// A failed claim grants nothing, adds 4 to POPUP_DEFINE and closes directly.
		if(!result)
		{
			POPUP_DEFINE.Add(4);

			OnCloseTweenCompleted();
			return;
		}

		// 보상 지급
		EarnRewardHandler(nowRewardInfo);

		SendAppEvent();

		rewardInfo.remain_time = GameConstant.ONE_HOUR * 24;
		// The inform popup reads this flag when it builds its boxes and clears it after creating
		// the completion effect.
		GameGlobalData.showWelcomebackCompleteFX = true;
		
		// After any day other than 3, 75 is added, the same value the inform popup uses as its
		// popupID.
		if(nowRewardDay != 3)
		{
			POPUP_DEFINE.Add(75);
		}
		

		// ShowPopup left isTween false, so this Close passes its guard and closes.
		Close();
	}
	#endregion


	#region Event
	/// <summary>
	/// Collects the standard player parameters through AppEventParam, tags the reward as "D7+"
	/// followed by the day (day 2 gives "D7+2"), and sends the event to FacebookManager with a
	/// value of 0.
	/// </summary>
	private void SendAppEvent()
	{
		Dictionary<string, object> dicParams = new Dictionary<string, object>();

		AppEventParam.AppEventParameters.SetParam(dicParams, 					AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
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
		dicParams["WELCOMEBACK_REWARD_TYPE"] = "D7+"+ nowRewardDay;

		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLATFORM);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_UID);
		AppEventParam.AppEventParameters.SetParam(dicParams,					AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);

		FacebookManager.Instance.SendAppEvent("WELCOMEBACK_REWARD_RECEIVED_M", 0f, dicParams);
	}
	#endregion

	/// <summary>
	/// Rewards 1 to 5 are always granted; rewards 6 and 7 are granted together, and only when
	/// reward_6 is non-zero.
	/// </summary>
	private void EarnRewardHandler(RewardInfo reward)
	{
		GameUtils.EarnItemByIID(reward.reward_1, reward.reward_1_num);
		GameUtils.EarnItemByIID(reward.reward_2, reward.reward_2_num);
		GameUtils.EarnItemByIID(reward.reward_3, reward.reward_3_num);
		GameUtils.EarnItemByIID(reward.reward_4, reward.reward_4_num);
		GameUtils.EarnItemByIID(reward.reward_5, reward.reward_5_num);
		if(reward.reward_6 != 0)
		{
			GameUtils.EarnItemByIID(reward.reward_6, reward.reward_6_num);
			GameUtils.EarnItemByIID(reward.reward_7, reward.reward_7_num);
		}
	}
}

/*
 * Shows three reward boxes for the over-seven-days welcome-back reward, the next day's rewards and
 * a live countdown. ShowPopup claims isTween and the popup state, then InitPopup builds the UI
 * once, fetches the reward info from NetworkManager and hands off to InitProgressPopupUI, which
 * fills the reward slots, sets each box's look and arms one-shot button handlers. Both failure
 * paths in InitPopup and the normal close end in OnCloseTweenCompleted. Update changes the
 * countdown only after StartRemainTimer has set bReaminTimer. The completion effect object is
 * created only when GameGlobalData.showWelcomebackCompleteFX is set, which the reward popup's
 * successful claim does.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UniRx;

public class WelcomeBackOver7DaysInformPopup : PopupSingleton<WelcomeBackOver7DaysInformPopup>
{
	protected WelcomeBackOver7DaysInformPopup() {}

	private static int popupID = 75;

	private static readonly string prefabWelcomebackpopup = "Popup_WelcomeBack_D7";
	private static readonly string prefabFX_Completed = "FX_WelcomeCompleted";
	[SerializeField] private GameObject Switch;

	private int nowRewardDay = -1;

	/// <summary>
	/// Reentrancy guard for ShowPopup and Close; no tween runs here, so it is true only while one
	/// of those calls is in progress.
	/// </summary>
	bool isTween = false;

	public enum eBoxType { CLOSED = 0, OPENED }

	private WelcomebackRewardInfo rewardInfo;
	private RewardInfo nowRewardInfo;
	private UIWelcomeback7DaysPopup uiPopup;


	private GameObject goFxCompleted;

	public void ShowPopup()
	{
		if(isTween) return;

		isTween = true;
		// OnCloseTweenCompleted resets this to 0, on failure as well as on close.
		POPUP_DEFINE.POPUP_STATE = popupID;

		InitPopup();
		// The close path clears isTween, so the popup stays hidden when InitPopup fails.
		if(!isTween) return;

		Switch.SetActive(true);
		GameUtils.ShowPopupBlocker(true);

		isTween = false;
	}


	private void InitPopup()
	{
		if(!CreateWelcombackOver7UI())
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

		// The box loop compares each one-based day against this value, and the next-reward slots
		// use this value plus one.
		nowRewardDay = rewardInfo.days_num;
		nowRewardInfo = rewardInfo.rewardInfo.Find(item => item.days == nowRewardDay);
		
		InitProgressPopupUI();
	}

	#region Timer
	bool bReaminTimer = false;
	float elapsedTime = 0;
	int elapsedSec = 0;
	void Update()
	{
		if(bReaminTimer) UpdateRemainTimer();
	}

	private void UpdateRemainTimer()
	{
		// Once remain_time reaches zero or below, nothing more is subtracted and the text stops
		// refreshing.
		if(rewardInfo != null && rewardInfo.remain_time > 0)
		{
			// Unscaled delta keeps the countdown moving when Time.timeScale is zero or changed.
			elapsedTime += Time.unscaledDeltaTime;
			if(elapsedTime >= 1f)
			{
				// Only whole seconds are subtracted and the fraction carries over: with 1.3 s
				// accumulated, remain_time drops by 1 and 0.3 s stays in elapsedTime.
				elapsedSec = (int)Mathf.Floor(elapsedTime);
				rewardInfo.remain_time -= elapsedSec;
				elapsedTime -= elapsedSec;
				
				SetReaminTimeText();
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Both buttons route here; isTween blocks a close that arrives while ShowPopup is still inside
	/// its call.
	/// </summary>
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
	/// Resets the popup state, clears isTween and hides the root, and hides the blocker only when
	/// POPUP_DEFINE.IsEmpty() is true.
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


	#region Create UIs + Init

	/// <summary>
	/// The UI is built once and reused on later shows; zeroed offsets put the RectTransform's edges
	/// exactly on its anchors under Switch.
	/// </summary>
	private bool CreateWelcombackOver7UI()
	{
		if(uiPopup != null) return true;

		uiPopup = GameUtils.CreateUI<UIWelcomeback7DaysPopup>(prefabWelcomebackpopup);

		if(uiPopup == null) return false;

		uiPopup.transform.SetParent(Switch.transform);
		uiPopup.transform.localPosition = Vector3.zero;
		uiPopup.transform.localScale = Vector3.one;
		
		RectTransform rect = uiPopup.GetComponent<RectTransform>();
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;

		return true;
	}


	private void InitProgressPopupUI()
	{
		StartRemainTimer();

		// With nowRewardDay 2, nextDay is 3 and that day's rewards fill the slots; with 3, nextDay
		// is 4 and all seven slots are hidden.
		int nextDay = nowRewardDay + 1;

		if(nextDay > 3) // 모든 보상을 받은 뒤라면 다음 보상은 표시하지 않음
		{
			for(int i=0; i<7; ++i)
			{
				uiPopup.SetActiveImageTextPair(i, false);
			}
		}
		else
		{
			var nextDayReward = rewardInfo.rewardInfo.Find(item => item.days == nextDay);

			// A zero reward_7 means a five-reward day: slots 0 and 3 are hidden and rewards 1 to 5
			// go to slots 1, 2, 4, 5 and 6; otherwise rewards 1 to 7 map to slots 0 to 6.
			if(nextDayReward.reward_7 == 0)
			{
				uiPopup.SetActiveImageTextPair(0, false);
				uiPopup.InitImageText( 1, GameUtils.GetItemIcon(nextDayReward.reward_1), GameUtils.RewardCountToString(nextDayReward.reward_1_num) );
				uiPopup.InitImageText( 2, GameUtils.GetItemIcon(nextDayReward.reward_2), GameUtils.RewardCountToString(nextDayReward.reward_2_num) );
				uiPopup.SetActiveImageTextPair(3, false);
				uiPopup.InitImageText( 4, GameUtils.GetItemIcon(nextDayReward.reward_3), GameUtils.RewardCountToString(nextDayReward.reward_3_num) );
				uiPopup.InitImageText( 5, GameUtils.GetItemIcon(nextDayReward.reward_4), GameUtils.RewardCountToString(nextDayReward.reward_4_num) );
				uiPopup.InitImageText( 6, GameUtils.GetItemIcon(nextDayReward.reward_5), GameUtils.RewardCountToString(nextDayReward.reward_5_num) );
			}
			else
			{
				uiPopup.InitImageText( 0, GameUtils.GetItemIcon(nextDayReward.reward_1), GameUtils.RewardCountToString(nextDayReward.reward_1_num) );
				uiPopup.InitImageText( 1, GameUtils.GetItemIcon(nextDayReward.reward_2), GameUtils.RewardCountToString(nextDayReward.reward_2_num) );
				uiPopup.InitImageText( 2, GameUtils.GetItemIcon(nextDayReward.reward_3), GameUtils.RewardCountToString(nextDayReward.reward_3_num) );
				uiPopup.InitImageText( 3, GameUtils.GetItemIcon(nextDayReward.reward_4), GameUtils.RewardCountToString(nextDayReward.reward_4_num) );
				uiPopup.InitImageText( 4, GameUtils.GetItemIcon(nextDayReward.reward_5), GameUtils.RewardCountToString(nextDayReward.reward_5_num) );
				uiPopup.InitImageText( 5, GameUtils.GetItemIcon(nextDayReward.reward_6), GameUtils.RewardCountToString(nextDayReward.reward_6_num) );
				uiPopup.InitImageText( 6, GameUtils.GetItemIcon(nextDayReward.reward_7), GameUtils.RewardCountToString(nextDayReward.reward_7_num) );
			}
		}
		

		for(int i=0; i<3; ++i)
		{
			UIWelcomeback7DaysRewardBox box = uiPopup.GetBox(i);

			// The localized format string receives the one-based day number.
			box.SetDayText(string.Format(LocaleManager.Instance.GetStr("Popup_Description_WelcomeBack_Login_D7+_Day"), i+1));


			// Example with nowRewardDay 2: box 0 (day 1) is opened with the completed icon, box 1
			// (day 2) is opened and may get the effect, and box 2 (day 3) stays closed with the
			// arrow shown.
			if(i + 1 < nowRewardDay) // 완료됨
			{
				box.SetBoxImage(ImageManager.Instance.WelcomebackRewardBox[(int)eBoxType.OPENED]);

				box.SetActiveCompletedIcon(true);
				box.SetActiveArror(false);
			}
			else if(i + 1 == nowRewardDay) // 완료 직전
			{
				box.SetBoxImage(ImageManager.Instance.WelcomebackRewardBox[(int)eBoxType.OPENED]);
				

				// The flag is cleared on use, so a new effect object is created at most once per
				// claim; an existing goFxCompleted is reparented and replayed on later shows.
				if(GameGlobalData.showWelcomebackCompleteFX)
				{
					goFxCompleted = GameUtils.CreateFX(prefabFX_Completed);
					GameGlobalData.showWelcomebackCompleteFX = false;
				}

				if(goFxCompleted != null)
				{
					box.SetActiveCompletedIcon(false);

					goFxCompleted.transform.SetParent(box.FXCompletedPivot);
					goFxCompleted.transform.localPosition = Vector3.zero;
					goFxCompleted.transform.localScale = Vector3.one;
					// The effect starts hidden and the timer turns it on one second later.
					goFxCompleted.gameObject.SetActive(false);

					Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
					{
						goFxCompleted.SetActive(true);
						// Sound 재생
						AudioManager.PlayEffect(SoundCommon.WELCOMEBACK_COMPLETE);
					});
				}
				else
				{
					// Without an effect the box shows the static completed icon instead.
					box.SetActiveCompletedIcon(true);
				}

				box.SetActiveArror(false);
			}
			else // 잠김
			{
				box.SetBoxImage(ImageManager.Instance.WelcomebackRewardBox[(int)eBoxType.CLOSED]);

				box.SetActiveCompletedIcon(false);

				if(i + 1 == nowRewardDay + 1) box.SetActiveArror(true);
			}
		}

		// First() lets each subscription fire at most once, so the buttons respond again only
		// after another ShowPopup runs this method.
		uiPopup.BtnContinue.OnClickAsObservable().First().Subscribe(_=> OnContinueClick());
		uiPopup.BtnClose.OnClickAsObservable().First().Subscribe(_=> OnCloseClick());
	}

	private void OnContinueClick()
	{
		Close();
	}

	private void OnCloseClick()
	{
		Close();
	}
	#endregion


	#region Timer
	/// <summary>
	/// Sets the text at once so the first refresh does not wait a second; with remain_time at zero
	/// or below the timer is not started.
	/// </summary>
	private void StartRemainTimer()
	{
		if(rewardInfo == null) return;

		if(rewardInfo.remain_time > 0)
		{
			bReaminTimer = true;
			SetReaminTimeText();
		}
	}

	private void SetReaminTimeText()
	{	
		uiPopup.SetReaminTime( GameUtils.MakeHourTimeString(rewardInfo.remain_time) );
	}
	#endregion
}

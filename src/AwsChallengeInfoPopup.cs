/*
 * Opens the challenge announcement with rows chosen by membership and sold-out marks taken from
 * the remaining counts, then tweens in under popup id 79 with the blocker shown. While isTween is
 * set, show and close calls are ignored. Closing resets the id and hides the blocker only when no
 * popup is queued.
 */
using UnityEngine;

/// <summary>
/// Announces the gift-card challenge (id 79). The two level goals are shown to new members only;
/// a goal whose cards have run out is marked sold out.
/// </summary>
public class AwsChallengeInfoPopup : PopupSingleton<AwsChallengeInfoPopup>
{
	public GameObject Switch;
	[SerializeField] UIAwsChallengeInfo ui;

	private bool isTween;

	protected AwsChallengeInfoPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		AWSChallengeInfo info = GameGlobalData.awsChallengeInfo;
		AWSChallengeRemainInfo remain = GameGlobalData.awsChallengeReamin;
		bool isNewMember = info.is_new_member == 1;

		ui.SetActiveDescLv30(isNewMember);
		ui.SetActiveDescLv100(isNewMember);
		ui.SetActiveDescTreasure(true);
		// A mark needs no cards left and no reward yet for this player: remain 0 with is_reward 1
		// shows no mark.
		ui.SetActiveSoldoutLv30(remain.level30_remain.Value <= 0 && info.is_reward_level30.Value != 1);
		ui.SetActiveSoldoutLv100(remain.level100_remain.Value <= 0 && info.is_reward_level100.Value != 1);
		ui.SetActiveSoldoutTreasure(remain.treasurehunt_remain.Value <= 0 && info.is_reward_treasurehunt.Value != 1);
		// Cleared first so repeated shows bind Close only once.
		ui.uiBtnOK.onClick.RemoveAllListeners();
		ui.uiBtnOK.onClick.AddListener(Close);

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 79;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void Close()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}

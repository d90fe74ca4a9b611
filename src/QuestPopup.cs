using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's quests (id 36): up to three, each with its text, progress and medal reward, plus
/// the extra goal across quests. A finished quest is claimed through the server, after first
/// offering to double the medals for a video (QeustMoreRewardPopup, the "extra popup", which hands
/// back through GetMedal). Quests are asked for again when fewer than three are held; the server's
/// reply rebuilds the popup through InitPopup.
/// </summary>
public class QuestPopup : PopupSingleton<QuestPopup>
{
	public GameObject Switch;
	public GameObject Main;
	// Quest slots 0 to 2 and their parts.
	public GameObject[] slots;
	public Text[] txtDesc;
	public Text[] txtProgress;
	public Text[] txtReward;
	public Slider[] sliders;
	public GameObject[] goClaim;
	public GameObject[] goCancel;
	public Text txtExtra;
	public GameObject goExtraClaim;

	public bool isExtaraPopup;

	private bool isTween;
	private string claimQid;

	protected QuestPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		isExtaraPopup = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__RISE_QUEST;
		InitPopup();
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);

		List<QuestInfo_Json> quests = Singleton<NetworkManager>.Instance.questInfoList;
		if (quests == null || quests.Count < slots.Length)
			Singleton<NetworkManager>.Instance.AskNewQuestForServer();
	}

	public void InitPopup()
	{
		List<QuestInfo_Json> quests = Singleton<NetworkManager>.Instance.questInfoList;
		for (int i = 0; i < slots.Length; i++)
		{
			QuestInfo_Json quest = quests != null && i < quests.Count ? quests[i] : null;
			slots[i].SetActive(quest != null);
			if (quest == null)
				continue;

			int goal = Mathf.Max(1, quest.q_goal_num);
			int value = Mathf.Min(quest.process_value, goal);
			txtDesc[i].text = Singleton<LocaleManager>.Instance.GetStr(quest.q_script);
			txtProgress[i].text = string.Format("{0}/{1}", value, goal);
			txtReward[i].text = quest.q_reward_1_num.ToString();
			sliders[i].value = (float)value / goal;
			goClaim[i].SetActive(value >= goal);
			goCancel[i].SetActive(value < goal && quest.q_cancelable == 1);
		}

		QuestExtraInfo_Json extra = Singleton<NetworkManager>.Instance.questExtraInfo;
		txtExtra.text = extra != null ? string.Format("{0}/{1}", Mathf.Min(extra.extraGoalProcess, extra.extraGoalNum), extra.extraGoalNum) : string.Empty;
		goExtraClaim.SetActive(extra != null && extra.extraGoalNum > 0 && extra.extraGoalProcess >= extra.extraGoalNum);
	}

	void TweenComp()
	{
		isTween = false;
	}

	QuestInfo_Json QuestAt(int slot)
	{
		List<QuestInfo_Json> quests = Singleton<NetworkManager>.Instance.questInfoList;
		return quests != null && slot < quests.Count ? quests[slot] : null;
	}

	/// <summary>
	/// Claims a finished quest; with a video ready, the doubling offer comes first.
	/// </summary>
	public void OnClickClaim(int slot)
	{
		QuestInfo_Json quest = QuestAt(slot);
		if (isTween || isExtaraPopup || quest == null || quest.process_value < quest.q_goal_num)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		claimQid = quest.qid;
		if (Singleton<AdManager>.Instance.IsRewardVideoReady())
		{
			isExtaraPopup = true;
			PopupSingleton<QeustMoreRewardPopup>.Instance.ShowPopup(quest);
		}
		else
		{
			GetMedal(false);
		}
	}

	/// <summary>
	/// Sends the claim; doubled when the player watched the video.
	/// </summary>
	public void GetMedal(bool isDouble)
	{
		isExtaraPopup = false;
		if (string.IsNullOrEmpty(claimQid))
			return;

		string qid = claimQid;
		claimQid = null;
		Singleton<NetworkManager>.Instance.ClaimQuestForNetwork(qid, InitPopup, isDouble);
	}

	public void OnClickCancel(int slot)
	{
		QuestInfo_Json quest = QuestAt(slot);
		if (isTween || isExtaraPopup || quest == null || quest.q_cancelable != 1)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		Singleton<NetworkManager>.Instance.CancelQuestForNetwork(quest.qid, InitPopup);
	}

	public void OnClickExtraClaim()
	{
		if (isTween || isExtaraPopup)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		Singleton<NetworkManager>.Instance.ExtraClaimQuestForNetwork(InitPopup);
	}

	public void Close()
	{
		if (isTween || isExtaraPopup)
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
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}

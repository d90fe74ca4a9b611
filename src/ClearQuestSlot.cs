using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quest in the level clear popup: its text and progress, with the progress this level added
/// filled in by SetAnimation.
/// </summary>
public class ClearQuestSlot : MonoBehaviour
{
	public Text txtDesc;
	public Text txtProgress;
	public Slider sliderProgress;
	public GameObject goComplete;

	public float animationTime = 1.0f;

	private int goal;
	private int before;
	private int after;

	/// <summary>
	/// index is the quest's place in questInfoList (0 to 2), matching GameManager.quest_cnt_1..3.
	/// </summary>
	public void SetSlot(int index)
	{
		QuestInfo_Json quest = Singleton<NetworkManager>.Instance.questInfoList[index];
		int earned = index == 0 ? Singleton<GameManager>.Instance.quest_cnt_1
			: index == 1 ? Singleton<GameManager>.Instance.quest_cnt_2 : Singleton<GameManager>.Instance.quest_cnt_3;

		// process_value already includes this level once the game result has arrived.
		goal = Mathf.Max(1, quest.q_goal_num);
		after = Mathf.Min(quest.process_value, goal);
		before = Mathf.Max(0, after - earned);

		txtDesc.text = Singleton<LocaleManager>.Instance.GetStr(quest.q_script);
		SetProgress(before);
	}

	public void SetAnimation()
	{
		StopAllCoroutines();
		StartCoroutine(Animate());
	}

	private IEnumerator Animate()
	{
		float elapsed = 0f;
		while (elapsed < animationTime)
		{
			elapsed += Time.deltaTime;
			SetProgress(Mathf.FloorToInt(Mathf.Lerp(before, after, elapsed / animationTime)));
			yield return null;
		}
		SetProgress(after);
	}

	private void SetProgress(int value)
	{
		sliderProgress.value = (float)value / goal;
		txtProgress.text = string.Format("{0}/{1}", value, goal);
		goComplete.SetActive(value >= goal);
	}
}

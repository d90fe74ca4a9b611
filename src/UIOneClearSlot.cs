/*
 * One reward slot with background and hat effect animators and three reward items. Initialize
 * shows items whose id and count are nonzero. The effect methods then switch on the effects and
 * add glow only to the items left active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UIOneClearSlot : MonoBehaviour
{
	[SerializeField]
	private Animator animFXBg;

	[SerializeField]
	private Animator AnimFXHat;

	[SerializeField]
	private UIOneClearRewardItem[] rewardItems;

	public void Initialize(ref OneClearBoosterRewardInfo info)
	{
		this.SetActiveFX(false);
		// The count is fixed at three, so rewardItems needs three entries. listCount must also be
		// at least as long as listID for the indexes read.
		for (int i = 0; i < 3; i++)
		{
			if (i < info.listID.Count)
			{
				int listId = info.listID[i];
				int listCount = info.listCount[i];
				// An entry with a zero id or zero count hides its item, and so does an index past
				// listID.
				if (listId != 0 && listCount != 0)
				{
					rewardItems[i].gameObject.SetActive(true);
					rewardItems[i].SetActiveGlow(false);
					rewardItems[i].SetIcon(listId);
					rewardItems[i].SetCount(listCount);
					continue;
				}
			}
			rewardItems[i].gameObject.SetActive(false);
		}
	}

	public void ActivateStepUpFX()
	{
		this.SetActiveFX(true);
		for (int i = 0; i < 3; i++)
		{
			if (rewardItems[i].gameObject.activeSelf)
			{
				rewardItems[i].SetActiveGlow(true);
			}
		}
	}

	public void ActiveStayFX()
	{
		this.SetActiveFX(true);
		// IDLE is set one Update frame later, after SetActiveFX above has turned the animator
		// objects on.
		Observable.NextFrame(FrameCountType.Update).Do(delegate (Unit _)
		{
			this.animFXBg.SetBool("IDLE", true);
			this.AnimFXHat.SetBool("IDLE", true);
		}).Subscribe<Unit>();
		for (int i = 0; i < 3; i++)
		{
			if (rewardItems[i].gameObject.activeSelf)
			{
				rewardItems[i].SetActiveGlowIdle();
			}
		}
	}

	public void SetActiveFX(bool bActive)
	{
		animFXBg.gameObject.SetActive(bActive);
		AnimFXHat.gameObject.SetActive(bActive);
	}
}

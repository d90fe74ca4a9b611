/*
 * Popup derived from UIBase that exposes its PopupTween, claim button and reward anchor. It also
 * sets the reward text and toggles two reward objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomebackPopup : UIBase
{
	[SerializeField] private PopupTween tween;

	[SerializeField] private Button btnClaim;

	[SerializeField] private Transform trRewardPos;

	[SerializeField] private Text txtReward;

	[SerializeField] private GameObject goReward1;
	[SerializeField] private GameObject goReward2;

	public PopupTween Tween { get { return tween; } }
	public Button BtnClaim { get { return btnClaim; } }

	public Transform RewardPosTrasnform { get { return trRewardPos; } }
	/// <summary>
	/// Reads the world position on each call, so it follows the transform if it moves.
	/// </summary>
	public Vector3 RewardPosition { get { return trRewardPos.position; } }

	public void SetRewardText(string text)
	{
		txtReward.text = text;
	}

	/// <summary>
	/// The reward objects toggle on their own, so both can show at once.
	/// </summary>
	public void SetActiveReward1(bool bActive)
	{
		goReward1.SetActive(bActive);
	}

	public void SetActiveReward2(bool bActive)
	{
		goReward2.SetActive(bActive);
	}
}

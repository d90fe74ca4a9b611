/*
 * Fills the reward-claim screen with a dollar price, a description and a button label, and exposes
 * the claim button.
 */
using UnityEngine;
using UnityEngine.UI;

// AWS 보상받기 UI
public class UIAwsChallengeReward : MonoBehaviour
{
    #region fields
    [SerializeField] private Button btnEarnReward;
    [SerializeField] private Text txtRewardPrice;
    [SerializeField] private Text txtRewardDesc;
    [SerializeField] private Text txtRewardButton;
    #endregion

    public Button uiBtnEarnReward{ get { return btnEarnReward; } }

    public void SetRewardInfo(int level, int price, string desc)
    {
        txtRewardPrice.text = string.Format("${0}", price);

        // desc is used as a format string with level as {0}, so "Reach level {0}" with 30 gives
        // "Reach level 30". A desc that uses {1} throws FormatException.
        txtRewardDesc.text = string.Format(desc, (level));
        txtRewardButton.text = string.Format("Accept your ${0} gift card", price);
    }
}

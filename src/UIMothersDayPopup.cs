/*
 * Mother's Day reward popup view: close and claim buttons, a reward count label, and the reward
 * marker's position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMothersDayPopup : MonoBehaviour
{
    [SerializeField] Text txtRewardCount;

    [SerializeField] Button btnClose;
    [SerializeField] Button btnClaim;

    [SerializeField] Transform trRewardPos;

    public Button BtnClose {get{return btnClose;}}
    public Button BtnClaim {get{return btnClaim;}}
    /// <summary>
    /// World position of trRewardPos, read fresh on each access.
    /// </summary>
    public Vector3 RewardPosition { get{return trRewardPos.position;} }

    public void SetRewardCount(int count)
    {
        txtRewardCount.text = count.ToString();
    }

}

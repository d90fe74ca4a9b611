/*
 * Holds and renders one leaderboard entry. CrownRankSlotData carries rank, score, name, a player
 * flag, an fb_uid for the portrait and up to two rewards. Setup copies it into the texts, the
 * background and one of two reward layouts. A reward id of zero means no reward, and reward 2 is
 * only read when reward 1 is present.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data filled by callers: each _iid picks the reward icon and each _value is the count
/// shown.
/// </summary>
public class CrownRankSlotData
{
    public int rank;
    public bool isPlayer;
    public string fb_uid;
    public int score;
    public string name;
    public int reward_1_iid;
    public int reward_1_value;
    public int reward_2_iid;
    public int reward_2_value;
}


public class UICrownRankSlotItem : MonoBehaviour
{
    [SerializeField] private GameObject goBG;
    [SerializeField] private GameObject goBG_Player;
    [SerializeField] private Text txtRank;
    [SerializeField] private UIPortrait portrait;
    [SerializeField] private Text txtName;
    [SerializeField] private Text txtScore;

    [Header("보상 1개")]
    [SerializeField] private GameObject goReward;
    [SerializeField] private Image imgIcon;
    [SerializeField] private Text txtCount;

    [Header("보상 2개")]    
    [SerializeField] private GameObject goReward2;
    [SerializeField] private Image imgIcon01;
    [SerializeField] private Text txtCount01;
    [SerializeField] private Image imgIcon02;
    [SerializeField] private Text txtCount02;

    /// <summary>
    /// Kept from the last Setup and read only inside it.
    /// </summary>
    private CrownRankSlotData rawData = null;

    public void Setup(CrownRankSlotData data)
    {
        this.rawData = data;

        this.txtRank.text = this.rawData.rank.ToString();
        this.txtName.text = this.rawData.name;
        this.txtScore.text = this.rawData.score.ToString();

        // Exactly one background shows, the player one when isPlayer is true.
        this.goBG.SetActive(!this.rawData.isPlayer);
        this.goBG_Player.SetActive(this.rawData.isPlayer);

        this.portrait.Initialize(this.rawData.fb_uid);
        
        // Three cases follow: no reward hides both layouts, one reward uses the single layout, and
        // two rewards use the paired layout. With reward_1_iid at 0 the second reward is ignored
        // even if set.
        if (this.rawData.reward_1_iid == 0)
        {
            this.goReward.SetActive(false);
            this.goReward2.SetActive(false);
        }
        else if (this.rawData.reward_2_iid == 0)
        {
            this.goReward.SetActive(true);
            this.goReward2.SetActive(false);


            // Id 9 takes its icon from ImageManager.PackageItemImage[8] instead of GetItemIcon.
            // The same rule repeats for each icon slot below.
            if(data.reward_1_iid == 9)
            {
                this.imgIcon.sprite = Singleton<ImageManager>.Instance.PackageItemImage[8];
            }
            else
            {
                this.imgIcon.sprite = GameUtils.GetItemIcon(data.reward_1_iid);
            }

            // Counts are formatted by RewardCountToString rather than ToString.
            this.txtCount.text = GameUtils.RewardCountToString(this.rawData.reward_1_value);
        }
        else
        {
            this.goReward.SetActive(false);
            this.goReward2.SetActive(true);


            if (data.reward_1_iid == 9)
            {
                this.imgIcon01.sprite = Singleton<ImageManager>.Instance.PackageItemImage[8];
            }
            else
            {
                this.imgIcon01.sprite = GameUtils.GetItemIcon(data.reward_1_iid);
            }

            this.txtCount01.text = GameUtils.RewardCountToString(this.rawData.reward_1_value);


            if (data.reward_2_iid == 9)
            {
                this.imgIcon02.sprite = Singleton<ImageManager>.Instance.PackageItemImage[8];
            }
            else
            {
                this.imgIcon02.sprite = GameUtils.GetItemIcon(data.reward_2_iid);
            }

            this.txtCount02.text = GameUtils.RewardCountToString(this.rawData.reward_2_value);
        }
    }
}

/*
 * Shows the champion league reward (rank, score and up to two reward items) and grants those
 * rewards as the popup opens. ShowPopup reads champManager.RewardInfo and just closes when it is
 * null. Otherwise, InitPopup fills in the UI, grants the rewards and clears the reward info. A
 * reward whose iid is 9 is granted as coins by the ShowCoinEarnedAni coroutine after an earn
 * effect; other items are granted at once. The lobby top UI depth is set to 0 while the popup is
 * open and back to 1 on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChampLeague;
using DG.Tweening;

public class CrownRewardPopup : PopupSingleton<CrownRewardPopup>
{
    public GameObject Switch;
    public GameObject Main = null;

    private bool isTween = false;

    [SerializeField] Text txtRank;
    [SerializeField] Text txtScore;
    [SerializeField] UIPortrait portrait;
    [SerializeField] private List<UIImageTextPair> listReward;

    private ChampManager champManager;

    protected CrownRewardPopup() { }

    private void InitPopup()
    {
        var p = champManager.RewardInfo;
        txtRank.text = string.Format("#{0}", p.rank);
        txtScore.text = p.score.ToString();

        portrait.Initialize(Singleton<NetworkManager>.Instance.userInfo.fb_uid);

        // Each slot is shown only for a nonzero iid. An iid of 9 uses PackageItemImage[8] and the
        // delayed coin coroutine instead of EarnItemByIID.
        listReward[0].gameObject.SetActive(p.reward_1_iid != 0);
        if (0 != p.reward_1_iid)
        {
            if (p.reward_1_iid == 9)
            {
                listReward[0].Init(Singleton<ImageManager>.Instance.PackageItemImage[8], GameUtils.RewardCountToString(p.reward_1_value, false));

                StartCoroutine(ShowCoinEarnedAni(1, p.reward_1_value));
            }
            else
            {
                listReward[0].Init(GameUtils.GetItemIcon(p.reward_1_iid), GameUtils.RewardCountToString(p.reward_1_value, false));

                GameUtils.EarnItemByIID(p.reward_1_iid, p.reward_1_value);
            }
        }

        listReward[1].gameObject.SetActive(p.reward_2_iid != 0);
        if (0 != p.reward_2_iid)
        {
            if (p.reward_2_iid == 9)
            {
                listReward[1].Init(Singleton<ImageManager>.Instance.PackageItemImage[8], GameUtils.RewardCountToString(p.reward_2_value, false));

                StartCoroutine(ShowCoinEarnedAni(1, p.reward_2_value));
            }
            else
            {
                listReward[1].Init(GameUtils.GetItemIcon(p.reward_2_iid), GameUtils.RewardCountToString(p.reward_2_value, false));

                GameUtils.EarnItemByIID(p.reward_2_iid, p.reward_2_value);
            }
        }

        // RewardInfo has only two reward fields, so the third and fourth slots stay hidden;
        // listReward needs at least four entries.
        listReward[2].gameObject.SetActive(false);
        listReward[3].gameObject.SetActive(false);

        p = null;

        // Clearing the reward info here means a second ShowPopup finds RewardInfo null and closes
        // instead of granting the rewards again.
        champManager.ClearRewardInfo();
    }

    [SerializeField] public Transform[] coinPos;

    IEnumerator ShowCoinEarnedAni(int idx, int coinCnt)
    {
        yield return new WaitForSeconds(1.0f);

        // The number of coin particles scales with the amount. For example, 10 coins or fewer
        // spawn 1, 250 coins spawn 25 (divided by 10), and 600 coins spawn 40 (divided by 15).
        int spawnCount = 1;

        if (coinCnt <= 10)
        {
            spawnCount = 1;
        }
        else if (coinCnt < 500)
        {
            spawnCount = coinCnt / 10;
        }
        else
        {
            spawnCount = coinCnt / 15;
        }


        float TotalEmmisionTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(spawnCount);
        // coinPos is indexed by idx - 1, so idx 1 starts the coins from coinPos[0]. Both reward
        // slots pass 1.
        Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(
            Singleton<Lobby>.Instance.CoinPos, Goods.Type.COIN, spawnCount, Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby,
            coinPos[idx - 1].position, Singleton<Lobby>.Instance.CoinPos.position,
            TotalEmmisionTime,
            Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);

        yield return new WaitForSeconds(TotalEmmisionTime + 1.5f);

        // The balance rises only after the emission time plus 1.5 seconds, so the coin count
        // updates as the effect ends.
        Singleton<NetworkManager>.Instance.userInfo.coin += coinCnt;
    }

    public void ShowPopup()
    {
        if(isTween) return;

        champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;

        if(champManager.RewardInfo == null) 
        {
            Close();
            return;
        }

        Singleton<Lobby>.Instance.SetTopUIDepth(0);
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 88;
        InitPopup();
        isTween = true;

        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if(isTween)	return;
        isTween = true;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
    }
}

/*
 * Shows the player's league rank and rewards, counts the honor point up, then lets the player
 * claim the reward. InitPopup picks a one-slot or two-slot layout, credits any item at once and
 * starts ShowHonorPoint. ShowHonorPoint later reveals the rank panel and swaps the grey button for
 * the green one. ClaimButton adds 32 to POPUP_DEFINE, plays a coin-flight effect and starts
 * ShowIncreaseCoin. ShowIncreaseCoin adds the coins to the balance in steps and then calls Close.
 * LeagueResultPopup also reads userRanking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PathologicalGames;

#region League Reward
public class LeagueRewardPopup : PopupSingleton<LeagueRewardPopup>
{
    public GameObject Switch;
    public GameObject Main;

    public Transform rewardInfo;
	
	public Text honorPointText;
	
	public int userRanking = 0;
	public int coinReward = 0;
	public int lastHonorPoint = 0;

    public int extraRewardType = 0;
    public int extraRewardNum = 0;
   
    public GameObject Reward1Obj;
    public GameObject Reward2Obj;

    public Text txtRank;
    public Text txtRankNoReward;
    [Header("단일 보상")]
    public UIImageTextPair uiSingleReward;
    [Header("두개 보상")]
    public UIImageTextPair uiDoubleReward_0;
    public UIImageTextPair uiDoubleReward_1;

    protected LeagueRewardPopup() { }
    public bool isTween = false;
    public RectTransform rankTransform;

    public GameObject greyButton;
    public GameObject greenButton;

    [Header("EarnEffect")]
    public Transform effectStartPos;

    [SerializeField]
    [Header("STRING_ID")]
    private string strID_Rank;

    /// <summary>
    /// Set by ClaimButton so that a second press does nothing; it is cleared only in
    /// TweenCompClose.
    /// </summary>
    bool isClaim = false;
    /// <summary>
    /// An item ID that the mapping does not know (-1) falls back to image 0. Coin rewards are
    /// passed in as ID 9.
    /// </summary>
    void SetImageText(UIImageTextPair ui, int itemID, int count)
    {
        int imgIndex = GameUtils.LeagueRewardIDToEarnItemImageIndex(itemID);
        if (imgIndex == -1)
            imgIndex = 0;

        ui.Init(Singleton<ImageManager>.Instance.earnItemImage[imgIndex], count.ToString());
    }

    /// <summary>
    /// Adds to the first matching entry in the local item list; if the player has no entry for that
    /// ID, nothing is recorded. InitPopup calls this when the popup opens, while coins are added
    /// only after ClaimButton.
    /// </summary>
    void EarnItem(int itemID, int count)
    {
        if(Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == itemID) != null)
        {
            Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == itemID).item_cnt += count;
        }
    }
    public void InitPopup()
    {
        /// 텍스트와 게임오브젝트 초기 상태로
        rankTransform.anchoredPosition = new Vector2(-5, -107);
        rankTransform.gameObject.SetActive(false);
        greyButton.SetActive(true);
        greenButton.SetActive(false);

        bool isCoinReward = coinReward != 0 ? true : false;
        // An item counts only when both type and amount are nonzero, so a type with amount 0 shows
        // the coin-only or empty layout.
        bool isItemReward = (extraRewardType != 0 && extraRewardNum != 0) ? true : false;

        txtRank.gameObject.SetActive(false);
        txtRankNoReward.gameObject.SetActive(false);

        if (isCoinReward == false && isItemReward == false)
        {
            txtRank.gameObject.SetActive(false);
            txtRankNoReward.gameObject.SetActive(true);
            Singleton<LocaleManager>.Instance.UpdateFont(txtRankNoReward);
            txtRankNoReward.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Rank), userRanking);
        }
        else
        {
            txtRank.gameObject.SetActive(true);
            txtRankNoReward.gameObject.SetActive(false);

            Singleton<LocaleManager>.Instance.UpdateFont(txtRank);
            txtRank.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Rank), userRanking);
        }

        // Both rewards use the two-slot layout, a single reward of either kind uses the one slot,
        // and no reward hides both.
        if (isCoinReward == true && isItemReward == true)
        {
            Reward1Obj.SetActive(false);
            Reward2Obj.SetActive(true);

            SetImageText(uiDoubleReward_0, 9, coinReward);
            SetImageText(uiDoubleReward_1, extraRewardType,extraRewardNum);

            EarnItem(extraRewardType, extraRewardNum);
        }
        else if(isCoinReward == true && isItemReward == false)
        {
            Reward1Obj.SetActive(true);
            Reward2Obj.SetActive(false);

            SetImageText(uiSingleReward, 9, coinReward);
        }
        else if(isCoinReward == false && isItemReward == true)
        {
            Reward1Obj.SetActive(true);
            Reward2Obj.SetActive(false);

            SetImageText(uiSingleReward, extraRewardType, extraRewardNum);

            EarnItem(extraRewardType, extraRewardNum);
        }
        else
        {
            Reward1Obj.SetActive(false);
            Reward2Obj.SetActive(false);
        }

        // Runs alongside the open tween and ends by enabling the green button.
        StartCoroutine(ShowHonorPoint());
	
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
    }

    public void ShowPopup()
    {
        if (isTween)
            return;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);

        POPUP_DEFINE.POPUP_STATE = 31;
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
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;

        isTween = false;
        isClaim = false;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
        Switch.SetActive(false);
    }

    /// <summary>
    /// The offline branch mirrors LeagueResultPopup.OKButton. Online, the coin analytics event
    /// fires only for a positive reward, and 32 is added to POPUP_DEFINE before closing. The close
    /// happens at once when there are no coins, or at the end of ShowIncreaseCoin.
    /// </summary>
    public void ClaimButton()
    {
        if (isTween)
            return;

        if (isClaim)
            return;
        isClaim = true;
        Singleton<Lobby>.Instance.SetTopUIDepth(5);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
            Close();
            POPUP_DEFINE.Add(4);
            return;
        }

		// Connection Success
        if (coinReward > 0)
        {
            Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(coinReward, "Legue Reward", true);
        }

        POPUP_DEFINE.Add(32);

        if (coinReward == 0)
        {
            Close();
        }
        else
        {
            // One flying coin per ten coins, rounded up, with a minimum of one: 250 gives 25, and
            // 5 gives 1.
            int baseCoin = Mathf.CeilToInt(coinReward * 0.1f);
            if (baseCoin <= 0)
                baseCoin = 1;

            float emitTime = GoodsEarnManager.Instance.GetTotalEmmisionTime(baseCoin);
            GoodsEarnManager.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.EarnParent, Goods.Type.COIN, baseCoin, LocalDataManager.Instance.var.EarnCoinScaleLobby, effectStartPos.position,
           Singleton<Lobby>.Instance.CoinPos.position, emitTime, 0.15f, 1.0f);

            // Each step waits emitTime divided by the coin count, so the balance rises in time
            // with the effect.
            StartCoroutine(ShowIncreaseCoin(baseCoin, coinReward, emitTime / baseCoin));

        }
    }

    /// <summary>
    /// After a 1.1 s lead-in, adds 10 coins per step and the remainder at the end. For example, 245
    /// coins over 25 steps add 240 in 24 steps and 5 in the last. Once perCoin drops to the
    /// remainder it is never raised again, so any extra step adds 0.
    /// </summary>
    IEnumerator ShowIncreaseCoin(int coinCount, int earnedCoin, float emissionTime)
    {
        yield return new WaitForSeconds(1.1f);
        WaitForSeconds delay = new WaitForSeconds(emissionTime);

        int perCoin = 10;
        int remainCoin = earnedCoin;
        for (int i = 0; i < coinCount; i++)
        {
            if (remainCoin < perCoin)
            {
                perCoin = remainCoin;
            }
            Singleton<NetworkManager>.Instance.userInfo.coin += perCoin;
            remainCoin -= perCoin;
            yield return delay;
        }

        yield return new WaitForSeconds(0.1f);
        Close();

    }
    /// <summary>
    /// The count-up has 20 steps for values under 10, 30 for values under 100, and 40 otherwise,
    /// with a 0.01 s wait per step. Each step shows lastHonorPoint divided by the step count, times
    /// the step number, truncated, so 50 over 30 steps starts at 1.
    /// </summary>
    IEnumerator ShowHonorPoint()
	{
		int standardNum = 0;
		
		if (lastHonorPoint < 10)
		{
			standardNum = 20;
		}
		else if (lastHonorPoint < 100)
		{
			standardNum = 30;
		}
		else
		{
			standardNum = 40;
		}

        for (int i = 0; i < standardNum; i++)
        {
            yield return new WaitForSeconds(0.01f);
            honorPointText.text = GameUtils.SetCommaText((int)(((float)lastHonorPoint / (float)standardNum) * (i + 1)));
        }


        bool isCoinReward = coinReward != 0 ? true : false;
        bool isItemReward = (extraRewardType != 0 && extraRewardNum != 0) ? true : false;

        // The rank panel pops in from 1 percent scale with a bounce only when there is a reward.
        // Without one it stays hidden, as InitPopup left it.
        if (isCoinReward == true || isItemReward == true)
        {
            rankTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            rankTransform.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.05f);
            rankTransform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
            yield return new WaitForSeconds(0.05f);
        }

        // The grey button is swapped for the green one only after the count-up and the rank
        // animation.
        yield return new WaitForSeconds(0.5f);
        greyButton.SetActive(false);
        greenButton.SetActive(true);
    }
}
#endregion

/*
 * Gathers the meta-feature managers as fields of one singleton and provides shared helpers: a
 * price to exclusive-bundle-id lookup, a delayed callback run by a coroutine, and the eligibility
 * test for the out-of-moves ad. The last four managers are created along with the singleton; the
 * first four have no initializer in this class.
 */
using ChampLeague;
using EventMission;
using OptimoveTargeting;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaContentsManager : Singleton<MetaContentsManager>
{
    public ChampManager champLeagueManager;
    public STMManger stmManager;
    public PiggyBankManager piggyBank;
    public EventMissionManager eventMissionManager;
    public OptimoveTargeting.Manager optimoveManager = new Manager();
    public HWShareConditionManager hwShareManager = new HWShareConditionManager();
    public InGameBoosterAdManager ingameAdBoosterManager = new InGameBoosterAdManager();
    public Buy2Get1Manager b2g1Manager = new Buy2Get1Manager();

    protected MetaContentsManager()
    {
    }

    /// <summary>
    /// Keys are prices as whole numbers; for example, 499 maps to "tp_exclusive_499".
    /// </summary>
    static private readonly Dictionary<int, string> dicExclusiveBundleID = new Dictionary<int, string>()
    {
        {199, "tp_exclusive_199" },
        {299, "tp_exclusive_299" },
        {399, "tp_exclusive_399" },
        {499, "tp_exclusive_499" },
        {599, "tp_exclusive_599" },
        {699, "tp_exclusive_699" },
        {899, "tp_exclusive_899" },
        {999, "tp_exclusive_999" },
        {1499, "tp_exclusive_1499" },
        {1999, "tp_exclusive_1999" },
        {2999, "tp_exclusive_2999" },
        {3999, "tp_exclusive_3999" },
    };

    /// <summary>
    /// An unlisted price is logged and falls back to the 3999 entry, so callers receive a listed id
    /// from either path.
    /// </summary>
    public static string GetExclusiveBundleIDByPrice(int price)
    {
        string rVal = string.Empty;
        if(dicExclusiveBundleID.TryGetValue(price, out rVal) == false)
        {
            Debug.LogError("[Fatal Error] Can't find bundle id for price:" + price);
            return dicExclusiveBundleID[3999];
        }

        return rVal;
    }

    /// <summary>
    /// Runs OnTime once after sec seconds of scaled time, through a coroutine on this component.
    /// </summary>
    public void Timer(float sec, Action OnTime)
    {
        StartCoroutine(timer(sec, OnTime));
    }

    IEnumerator timer(float sec, Action OnTime)
    {
        yield return new WaitForSeconds(sec);
        OnTime();
    }

    /// <summary>
    /// Eligible only if all of these hold: ad views remain for the level, no moves are left, the
    /// player has never paid, the account age meets the threshold, and the level is neither a
    /// treasure nor a champ-league level. A missing MoveManager, NetworkManager or userInfo returns
    /// false.
    /// </summary>
    public static bool IsOutOfMoveAdTarget()
    {
        if (GameGlobalData.AvailableOutOfMoveADPerLevelCount <= 0)
        {
            Debug.Log("[OUTAD] NO VIEW COUNT");
            return false;
        }

        if (Singleton<MoveManager>.Instance == null)
        {
            return false;
        }

        if (Singleton<MoveManager>.Instance.moveCount > 0)
        {
            return false;
        }

        if (Singleton<NetworkManager>.Instance == null || Singleton<NetworkManager>.Instance.userInfo == null)
        {
            return false;
        }

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
        {
            return false;
        }

        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < GameGlobalData.outofmoveAD_reg_since_ago)
        {
            return false;
        }

        if (GameGlobalData.isTreauseLevel)
        {
            return false;
        }

        if (GameGlobalData.isChampLeagueLevel)
        {
            return false;
        }

        return true;
    }
}

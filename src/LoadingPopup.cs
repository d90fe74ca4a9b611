/*
 * Covers the lobby while a level-start request is sent, showing a loading tip panel and spending
 * the boosters chosen for the level. ShowPopup picks the background and a panel: the test panel, a
 * hard-level panel, or a tip chosen by InitPopup. It then decrements each selected booster and
 * sends a three-slot item list with the start request for a normal, treasure or champion league
 * level. CallBack clears the popup queue and loads the GamePlay scene. The treasure map path sends
 * no request; it toggles the map and closes itself after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

using System.Collections;
using System.Collections.Generic;

public class LoadingPopup : PopupSingleton<LoadingPopup>
{
    public GameObject Switch;
    public GameObject Main;
    bool isTween = false;

    public GameObject goBGNormal;
    public GameObject goBGHard;
    public GameObject goBGCrown;

    /// <summary>
    /// Tip panels; a tip id of n maps to roading[n - 1].
    /// </summary>
    public GameObject[] roading;
    public GameObject TreausreLoading;
    /// <summary>
    /// Indexed by the integer value of hardLevelLoaderType; only the matching entry is shown.
    /// </summary>
    public GameObject[] hardLevelLoadings;
    public GameObject ChampLoading;
    public GameObject ChampNoInternetLoading;
    
    /// <summary>
    /// When isTest is set, roading[testnum] is shown and the popup closes after 5 seconds without
    /// sending a request; isTest is cleared once used.
    /// </summary>
    public bool isTest;
    public int testnum;
    
    public RectTransform loadingText;

    /// <summary>
    /// Reused buffer of matching tip ids, cleared on every InitPopup.
    /// </summary>
    private List<int> albeList = new List<int>();

    protected LoadingPopup()
    {
    }

    /// <summary>
    /// Turns a comma-separated level list into ints, so "3,7,12" becomes {3, 7, 12}. Int32.Parse
    /// throws on an empty or non-numeric entry.
    /// </summary>
    private int[] ChecktartGetLevel(string tmpS)
    {
        var strs = tmpS.Split(',');
        int[] nums = new int[strs.Length];
        for(int i = 0; i < strs.Length; i++)
        {
            nums[i] = Int32.Parse(strs[i]);
        }
        return nums;
    }

    /// <summary>
    /// Hides every panel, then chooses one. Treasure levels get a random panel from indices 0 to 5.
    /// Champion league levels get the crown background with an online or offline panel. Other
    /// levels try exact level tips, then level-range tips, and finally a random panel.
    /// </summary>
    void InitPopup(bool isTreasure = false, bool isChamLeague = false)
    {
        var loadingTipIdx = 0;
        
        if (albeList == null)
        {
            albeList = new List<int>();
        }
        else
        {
            albeList.Clear();
        }

        for (int i = 0; i < roading.Length; i++)
        {
            roading[i].SetActive(false);
        }

        for (int i = 0; i < hardLevelLoadings.Length; i++)
        {
            hardLevelLoadings[i].SetActive(false);
        }

        ChampLoading.SetActive(false);
        ChampNoInternetLoading.SetActive(false);
        goBGCrown.SetActive(false);
        
        if (isTreasure)
        {
            roading[UnityEngine.Random.Range(0, 6)].SetActive(true);
            return;
        }

        if (isChamLeague)
        {
            goBGCrown.SetActive(true);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ChampNoInternetLoading.SetActive(true);
            }
            else
            {
                ChampLoading.SetActive(true);
            }
            return;
        }

        for (int i = 0; i < Singleton<NetworkManager>.Instance.toolTipList.Count; i++)
        {
            if(Singleton<NetworkManager>.Instance.toolTipList[i].type == (int)ToolTip.ToolTipType.LEVEL)
            {
                // First pass: a LEVEL tip matches when the current level appears in its
                // target_level list.
                int[] returnNum = ChecktartGetLevel(Singleton<NetworkManager>.Instance.toolTipList[i].target_level);
                for (int j = 0; j < returnNum.Length; j++)
                {
                    if(returnNum[j] == GameGlobalData.NowPlayLevel)
                    {
                        albeList.Add(Singleton<NetworkManager>.Instance.toolTipList[i].tid);
                    }
                }
            }
        }
        if(albeList.Count > 0)
        {
            if(albeList.Count == 1)
            {
                loadingTipIdx = albeList[0];
            }
            else
            {
                loadingTipIdx = albeList[UnityEngine.Random.Range(0, albeList.Count)];
            }
            // A tid with no panel gets a random one instead. With 10 panels, tid 4 shows
            // roading[3], while tid 10 or more is random.
            if(loadingTipIdx > (roading.Length - 1))
            {
                roading[UnityEngine.Random.Range(0, roading.Length)].SetActive(true);
            }
            else
            {
                roading[loadingTipIdx - 1].SetActive(true);
            }
            return;
        }
        
        for(int i = 0; i < Singleton<NetworkManager>.Instance.toolTipList.Count; i++)
        {
            // Second pass, used only when no exact match was found: range tips with both bounds
            // nonzero match when more_level ≤ level ≤ less_level, so bounds 10 and 30 match level
            // 25.
            if (Singleton<NetworkManager>.Instance.toolTipList[i].type == (int)ToolTip.ToolTipType.LEVEL && Singleton<NetworkManager>.Instance.toolTipList[i].more_level != 0 && Singleton<NetworkManager>.Instance.toolTipList[i].less_level != 0)
            {
                if(Singleton<NetworkManager>.Instance.toolTipList[i].more_level <= GameGlobalData.NowPlayLevel && Singleton<NetworkManager>.Instance.toolTipList[i].less_level >= GameGlobalData.NowPlayLevel)
                {
                    albeList.Add(Singleton<NetworkManager>.Instance.toolTipList[i].tid);
                }
            }
        }
        if(albeList.Count > 0)
        {
            if(albeList.Count == 1)
            {
                loadingTipIdx = albeList[0];
            }
            else
            {
                loadingTipIdx = albeList[UnityEngine.Random.Range(0, albeList.Count)];
            }
            if(loadingTipIdx > (roading.Length - 1))
            {
                roading[UnityEngine.Random.Range(0, roading.Length)].SetActive(true);
            }
            else
            {
                roading[loadingTipIdx - 1].SetActive(true);
            }
            return;            
        }


        roading[UnityEngine.Random.Range(0, roading.Length)].SetActive(true);
    }

    public void ShowPopup(bool isTreasure = false, bool isTreasureMap = false, bool isChamLeague = false)
    {
        if (isTween) return;

        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_LOADING;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        
        // Any hard-level loader type other than NONE switches to the hard background.
        bool isHardLevel = (GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE);
        goBGNormal.SetActive(!isHardLevel);
        goBGHard.SetActive(isHardLevel);

        TreausreLoading.SetActive(false);
        if (isTest)
        {
            for (int i = 0; i < roading.Length; i++)
            {
                roading[i].SetActive(false);
            }
            roading[testnum].SetActive(true);
        }
        else if (GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE)
        {
            for (int i = 0; i < roading.Length; i++)
            {
                roading[i].SetActive(false);
            }

            for (int i = 0; i < hardLevelLoadings.Length; i++)
            {
                hardLevelLoadings[i].SetActive((int)GameGlobalData.hardLevelLoaderType == i);
            }

            // After the hard-level panel is shown, the stored loader type is set to FAILED.
            GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.FAILED);
        }
        else
        {
            InitPopup(isTreasure, isChamLeague);
        }
        
        Switch.SetActive(true);

        // The treasure map path hides the tip panels and returns before any booster is spent or
        // request sent.
        if (isTreasureMap)
        {
            for (int i = 0; i < roading.Length; i++)
            {
                roading[i].SetActive(false);
            }
            TreausreLoading.SetActive(true);
            StartCoroutine("treausess");
            return;
        }
        
        // Slots for the move, UFO and turtle boosters in that order, where 0 means unused. Each
        // chosen booster is decremented locally before the request is sent. The UFO and turtle
        // boosters are skipped during their tutorials or when the buff check does not equal
        // IS_NO_FREE_LIFE; the move booster is skipped only during its tutorial.
        List<int> itemList = new List<int>();
        itemList.Add(0);
        itemList.Add(0);
        itemList.Add(0);

        if (GameGlobalData.use3Moves && PopupSingleton<LevelInfoPopup>.Instance.IsMoveTutorial == false)
        {
            itemList[0] = GameConstant.ADD_MOVE;
            Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == GameConstant.ADD_MOVE).item_cnt--;
        }
        if (GameGlobalData.useUFO && Singleton<LifeManager>.Instance.isUFOBuff == GameConstant.IS_NO_FREE_LIFE && PopupSingleton<LevelInfoPopup>.Instance.IsUFOTutorial == false)
        {
            itemList[1] = GameConstant.UFO_ITEM;
            Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == GameConstant.UFO_ITEM).item_cnt--;   
        }
        if (GameGlobalData.useTurtles && Singleton<LifeManager>.Instance.isTurtleBuff == GameConstant.IS_NO_FREE_LIFE && PopupSingleton<LevelInfoPopup>.Instance.IsTurtleTutorial == false)
        {
            itemList[2] = GameConstant.TURTLE_ITEM;
            Singleton<NetworkManager>.Instance.userInfo.myItemList.Find(Item => Item.iid == GameConstant.TURTLE_ITEM).item_cnt--;
        }

        // Sends the request for the level kind; CallBack runs when it completes.
        if (isTest)
        {
            isTest = false;
            StartCoroutine("testloute");
        }
        else if (isTreasure)
        {
            Singleton<NetworkManager>.Instance.SendGameStarttBox(GameGlobalData.NowPlayTreasureLevel, itemList, CallBack);
        }
        else if (isChamLeague)
        {
            Singleton<NetworkManager>.Instance.SendChampGameStart(GameGlobalData.NowPlayLevel, itemList, CallBack);
        }
        else
        {
            Singleton<NetworkManager>.Instance.SendGameStart(GameGlobalData.NowPlayLevel, itemList, CallBack);
        }
    }

    /// <summary>
    /// After 0.5 seconds, opens the treasure map, or closes it. On close, it toggles myPicture off
    /// and on and plays the idle effect, then closes the loader after another second.
    /// </summary>
    IEnumerator treausess()
    {
        yield return new WaitForSeconds(0.5f);
        if (!Singleton<Lobby>.Instance.TreasureMapObject.activeSelf)
        {
            Singleton<Lobby>.Instance.ActiveTreasureMap(true);
        }
        else
        {
            Singleton<Lobby>.Instance.ActiveTreasureMap(false);

            if (Singleton<StageManager>.Instance.myPicture != null)
            {
                Singleton<StageManager>.Instance.myPicture.gameObject.SetActive(false);
                Singleton<StageManager>.Instance.myPicture.gameObject.SetActive(true);
            }

            Singleton<StageManager>.Instance.stageRectOcclusion.ShowWelrolinIdleFX();
        }
        yield return new WaitForSeconds(1.0f);
        Close();
    }

    IEnumerator testloute()
    {
        yield return new WaitForSeconds(5.0f);
        Close();
    }

    /// <summary>
    /// Clears the popup state and queue before the scene change, so no lobby popups carry over into
    /// GamePlay.
    /// </summary>
    void CallBack()
    {
        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_NONE;
        POPUP_DEFINE.Clear();
        
        SceneManager.LoadScene("GamePlay");
    }

    IEnumerator GoToGame()
    {
        yield return new WaitForSeconds(0.2f);

        POPUP_DEFINE.POPUP_STATE = GameConstant.POPUP_STATE_NONE;
        POPUP_DEFINE.Clear();
        SceneManager.LoadScene("GamePlay");
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// Hides the popup and lowers the blocker at once, with no tween, and resets the popup state to
    /// 0.
    /// </summary>
    public void Close()
    {
        if (isTween == true) return;
        
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = true;

        isTween = false;
        Switch.SetActive(false);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
    }
}

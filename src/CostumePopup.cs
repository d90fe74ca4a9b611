/*
 * Runs the costume popup, which shows six costume cards (ids 30 to 35), a detail panel for the
 * selected costume, and actions to wear a costume or claim its reward item through NetworkManager
 * callbacks. ShowPopup calls InitPopup, which loads costume data, makes the worn costume (or 30)
 * current, and redraws the name/effect area (SetCostumeUI), the equipped panel (SetEquipedUI) and
 * every card (SortCostumeCardUI). Clicking a card through ClickCardUI copies that costume's spec
 * into the shared now* fields and switches between the equipped and not-worn panels. The isTween
 * flag stops open, close and gacha requests from overlapping with the PopupTween animations. While
 * the popup is visible, Update refreshes the charge countdown and buff timers and rebuilds the
 * popup when they run out.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using PathologicalGames;

/// <summary>
/// Singleton popup. nowCostumeId, nowGradeStr, nowEffectID and nowEffectIDNum describe the costume
/// shown in the detail panel, and after a card click that is not necessarily the worn costume.
/// </summary>
public class CostumePopup : PopupSingleton<CostumePopup>
{
    /// <summary>
    /// Update does its refresh work only while this object is active.
    /// </summary>
    public GameObject Switch; // 팝업 오브젝트 on/off
    public GameObject Main;
    /// <summary>
    /// True while the PopupTween open or close animation runs. ShowPopup, Close and GoToGacha
    /// return early while it is set, and TweenComp and TweenCompClose clear it.
    /// </summary>
    public bool isTween;

    /// <summary>
    /// Targets for the earn effect in CompleteClaimItem: reward ids 2, 3, 4, 5 and 15 fly to the
    /// bottom pivot, and every other id flies to the top pivot.
    /// </summary>
    [SerializeField] Transform trPivotEarnedTop;
    [SerializeField] Transform trPivotEarnedBottom;

    #region 코스튬 개념 이미지

    /// <summary>
    /// Grade letter of the shown costume, passed to ImageManager.GetGradeImage. It is reset to "B"
    /// when no costume data is available.
    /// </summary>
    string nowGradeStr = "B";

    /// <summary>
    /// Set when TweenComp opens a costume explain tutorial. While it is true, the three panel
    /// builders keep the gacha button hidden.
    /// </summary>
    bool isShowWearingTutorial = false;

    public Text WelrolinTitleText;
    public Text WelrolinDestText;

    public Image GradeImage;

    /// <summary>
    /// Locale keys indexed by costume id minus 30, so ids 30 to 35 map to indexes 0 to 5. The three
    /// key arrays need six entries in the same order as the ids in CardUIIdList.
    /// </summary>
    string[] costumeNameKey = new string[] {"Popup_Description_Costume_Name_Basic", "Popup_Description_Costume_Name_Alice",
            "Popup_Description_Costume_Name_Wally", "Popup_Description_Costume_Name_Duck", "Popup_Description_Costume_Name_Elvis", "Popup_Description_Costume_Name_Pilot" };
    string[] costumeDestKey = new string[] {"Popup_Description_Costume_Explain_Basic", "Popup_Description_Costume_Explain_Alice",
            "Popup_Description_Costume_Explain_Wally", "Popup_Description_Costume_Explain_Duck", "Popup_Description_Costume_Explain_Elvis", "Popup_Description_Costume_Explain_Pilot" };
    string[] costumeItemEffectKey = new string[] {"Popup_Description_Costume_Effect_Basic", "Popup_Description_Costume_Effect_Alice",
            "Popup_Description_Costume_Effect_Wally", "Popup_Description_Costume_Effect_Duck", "Popup_Description_Costume_Effect_Elvis", "Popup_Description_Costume_Effect_Pilot" };

    /// <summary>
    /// Pool prefab names. SetCostumeUI picks one of four rows from WelrolinFeeling and one of six
    /// columns from costume id minus 30.
    /// </summary>
    string[,] WelrolinIdleEffectName =
    {
        {"FX_Lobby_Welrolin01iDlePopup", "FX_Lobby_Welrolin01AliceiDlePopup", "FX_Lobby_Welrolin01WallyiDlePopup", "FX_Lobby_Welrolin01DuckiDlePopup", "FX_Lobby_Welrolin01ElvisiDlePopup", "FX_Lobby_Welrolin01PilotiDlePopup" },
        {"FX_Lobby_Welrolin02iDlePopup", "FX_Lobby_Welrolin02AliceiDlePopup", "FX_Lobby_Welrolin02WallyiDlePopup", "FX_Lobby_Welrolin02DuckiDlePopup", "FX_Lobby_Welrolin02ElvisiDlePopup", "FX_Lobby_Welrolin02PilotiDlePopup" },
        {"FX_Lobby_Welrolin03iDlePopup", "FX_Lobby_Welrolin03AliceiDlePopup", "FX_Lobby_Welrolin03WallyiDlePopup", "FX_Lobby_Welrolin03DuckiDlePopup", "FX_Lobby_Welrolin03ElvisiDlePopup", "FX_Lobby_Welrolin03PilotiDlePopup" },
        {"FX_Lobby_Welrolin04iDlePopup", "FX_Lobby_Welrolin04AliceiDlePopup", "FX_Lobby_Welrolin04WallyiDlePopup", "FX_Lobby_Welrolin04DuckiDlePopup", "FX_Lobby_Welrolin04ElvisiDlePopup", "FX_Lobby_Welrolin04PilotiDlePopup" }
    };

    /// <summary>
    /// Idle effect currently spawned from the PoolManager_Welrolin pool. SetCostumeUI despawns it
    /// before spawning the next one, so at most one is kept here.
    /// </summary>
    Transform WelrolinIdle;
    /// <summary>
    /// 착용 중인 코스튬 아이템
    /// </summary>
    public GameObject EquipedObject;

    public Text EquipedEffectDestText;
    public Image EquipedItemImage;

    public GameObject EquipedNormalObject;
    public Text EquipedItemText;

    public Text EquipedChargeText;

    public Text EquipedItemBuffTimeText;
    public Image EquipedItemBuffImage;

    public GameObject EquiptNormalBg;
    public GameObject EquiptItemBuffBg;

    public GameObject EquipedClaimObject;
    public GameObject EquipedItemBuffObject;
    public GameObject EquipedChargeObject;

    /// <summary>
    /// 미착용(착용 가능) 코스튬 아이템
    /// </summary>
    public GameObject NonEquipedObject;

    public Slider NonEquiptSlider;
    public Text NonEquiptSliderText;
    public Text NonEquiptDestText;

    public Image NonEquiptItemImage;

    public GameObject NonEquipedNormalObject;
    public Text NonEquiptItemText;

    public GameObject NonEquiptNormalBg;
    public GameObject NonEquiptItemBuffBg;

    public Text NonEquiptBgRemainTimeText;

    public Text NonEquipedItemBuffTimeText;
    public Image NonEquipedItemBuffImage;

    public GameObject NonEquipedItemBuffObject;
    public GameObject NonEquipedChargeObject;

    /// <summary>
    /// 미착용-착용 가능 시 하단 버튼들
    /// </summary>
    public GameObject goBtnGotoGacha;
    public GameObject goBtnGotoGacha_A;
    public GameObject goBtnGotoGacha_B;

    public GameObject EquiptAbleObject;
    public GameObject EquiptGuageObject;

    /// <summary>
    /// Id of the costume in the detail panel. The code treats id 30 as the default costume: it can
    /// be worn with no cards and has no claim button.
    /// </summary>
    int nowCostumeId = 30;
    /// <summary>
    /// Reward item id of the shown costume. A value of 0 shows the normal object instead of an item
    /// icon in the equipped panel.
    /// </summary>
    int nowEffectID = 0;
    /// <summary>
    /// Reward amount of the shown costume. Display code shows values of 1800 or more as whole
    /// minutes (amount / 60) and smaller values as a count.
    /// </summary>
    int nowEffectIDNum = 0;

    CostumeInfo costumeInfo = null;
    /// <summary>
    /// Maps card slot to costume id. InitPopup refills it with 30 to 35, so slot i shows costume 30
    /// + i, and ClickCardUI uses it to turn a clicked slot into an id.
    /// </summary>
    List<int> CardUIIdList;

    // 카드 UI
    public Image[] CardUICharacterImage;
    public Image[] CardUIGradeImage;
    public Image[] CardUIBackGroundImage;

    /// <summary>
    /// Per-slot arrays indexed by card slot. SortCostumeCardUI loops to CheckUI.Length and
    /// SetCardUI to CardUIIdList.Count, so each array must have at least as many entries as both.
    /// </summary>
    public GameObject[] CheckUI;
    public GameObject[] CheckFrameUI;
    public GameObject[] UnLockUI;
    public GameObject[] EquipedUI;
    public GameObject[] GaugeUI;
    public Text[] GuageText;
    public Slider[] CardGuageSlider;

    public GameObject[] WearAbleButtonObject;

    public GameObject CardTutorialObject;
    /// <summary>
    /// Five entries, one for each costume above 30, indexed by costume id minus 31 (id 31 gives 0,
    /// id 35 gives 4).
    /// </summary>
    public GameObject[] CostumeExplainTutorialObject;
    public GameObject OneCardGetTutorialObject;
    /// <summary>
    /// Shown by CompleteWear after a wear that started from an explain tutorial, and hidden again
    /// by ClaimItem.
    /// </summary>
    public GameObject GetItemTutorialObect;

    /// <summary>
    /// Set by ClaimWearCostume when an explain tutorial was open and used once by CompleteWear to
    /// show GetItemTutorialObect. Until then it also keeps the gacha button hidden.
    /// </summary>
    bool isShowMaxTutorial = false;

    #endregion

    /// <summary>
    /// Protected, so other classes cannot create the popup with new.
    /// </summary>
    protected CostumePopup()
    {

    }

    /// <summary>
    /// Opens the popup and is ignored while a tween runs. It resets both tutorial flags, hides all
    /// explain tutorials, blocks input behind the popup and rebuilds the whole UI with InitPopup
    /// before the open tween starts.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        isShowWearingTutorial = false;
        isShowMaxTutorial = false;

        // Paired with the removal in Close, so OnCostumeWareItemReset redraws the equipped panel
        // only between opening and closing.
        GameUtils.lastCostumeIIDResetNotification += OnCostumeWareItemReset;

        //UI 초기화
        CostumeExplainTutorialObject[0].SetActive(false);
        CostumeExplainTutorialObject[1].SetActive(false);
        CostumeExplainTutorialObject[2].SetActive(false);
        CostumeExplainTutorialObject[3].SetActive(false);
        CostumeExplainTutorialObject[4].SetActive(false);

        GameUtils.ShowPopupBlocker(true);
        InitPopup();

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.COSTUME;
        Switch.SetActive(true);

        // TweenComp runs when the open animation ends; it clears isTween and starts any pending
        // tutorial.
        this.GetComponent<PopupTween>().ShowPopup(TweenComp);

        // InitPopup may have turned the gacha button on. The GachaPopup tutorial flags are still
        // set at this point because TweenComp clears them only after the tween.
        if (GachaPopup.Instance.isGachaTutorial || GachaPopup.Instance.isTutorialCostume)
        {
            goBtnGotoGacha.SetActive(false);
        }
    }

    /// <summary>
    /// Makes Update call InitPopup only once after the charge time reaches zero or below. It is set
    /// back to false whenever the time is positive again.
    /// </summary>
    bool isPageCheck = false;

    /// <summary>
    /// 신규 코스튬 튜토리얼 
    /// </summary>
    public void TweenComp()
    {

        isTween = false;

        if (GachaPopup.Instance.isTutorialCostume)
        {
            GachaPopup.Instance.isTutorialCostume = false;

            isShowWearingTutorial = true;

            //새로 획득한 코스튬 아이템 찾기

            if (costumeInfo != null)
            {
                int iid = 0;

                for (int i=0; i<costumeInfo.myCostumeList.Count; i++)
                {
                    if (costumeInfo.myCostumeList[i].iid > 30)
                    {
                        // Requires a spec entry for every owned id above 30, because the Find
                        // result is used without a null check.
                        if(costumeInfo.myCostumeList[i].item_cnt >= costumeInfo.specCostume.Find(x => x.iid == costumeInfo.myCostumeList[i].iid).require_card)
                        {
                            iid = costumeInfo.myCostumeList[i].iid;
                            break;
                        }
                    }
                }

                // Relies on the loop having found a costume. For example, if the first qualifying
                // costume is 33, CostumeExplainTutorialObject[2] opens.
                CostumeExplainTutorialObject[iid - 31].SetActive(true);
                goBtnGotoGacha.SetActive(false);
            }
        }

        if (GachaPopup.Instance.isGachaTutorial)
        {
            GachaPopup.Instance.isGachaTutorial = false;

            OneCardGetTutorialObject.SetActive(true);

            goBtnGotoGacha.SetActive(false);
        }
    }

    /// <summary>
    /// Refuses to close while a tween runs or while the card tutorial is visible, so that tutorial
    /// cannot be left this way. Otherwise it unsubscribes and plays the close tween, which ends in
    /// TweenCompClose.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;

        if (CardTutorialObject.activeSelf)
        {
            //카드 튜토 빠져나감 못함.
            return;
        }

        GameUtils.lastCostumeIIDResetNotification -= OnCostumeWareItemReset;

        isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Hides the popup and clears POPUP_STATE. The blocker is removed only when POPUP_DEFINE is
    /// empty, so a popup queued by GoToGacha or a failure handler keeps the screen blocked.
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = 0;

        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }

    public int NowCostumeID
    {
        get
        {
            return nowCostumeId;
        }
    }

    // 팝업 내 UI 초기화
    void InitPopup()
    {
        // Rebuilds the popup from NetworkManager's costume data. The shown costume becomes the
        // worn one (30 if none), its grade and reward id and count are reloaded, and the six card
        // ids are refilled before the detail area, equipped panel and cards are redrawn. It is
        // called on open, after a successful wear, and from Update when timers run out.
        EquipedObject.SetActive(false);
        NonEquipedObject.SetActive(false);

        goBtnGotoGacha.SetActive(false);

        #region 코스튬 리스트 가져오기 및 착용 코스튬 ID 받아오기

        // Reuses the list, so repeated calls from Update clear it instead of allocating a new one.
        if(CardUIIdList != null)
        {
            CardUIIdList.Clear();
        }
        else
        {
            CardUIIdList = new List<int>();
        }

        if (Singleton<NetworkManager>.Instance.TryToGetCostumeData(ref costumeInfo))
        {
            var costumeItem = costumeInfo.GetWearingCostumeInfo();

            if (costumeItem != null)
            {
                nowCostumeId = costumeItem.iid;
            }
            else
            {
                //착용 코스튬 없음 - B 기본 착용
                this.nowCostumeId = 30;
            }

            // These three lookups replace any values left by a card click, so the detail panel
            // returns to the worn costume.
            this.nowGradeStr = costumeInfo.GetGradeString(nowCostumeId);

            this.nowEffectID = costumeInfo.GetItemInfo(nowCostumeId);
            this.nowEffectIDNum = costumeInfo.GetItemCountInfo(nowCostumeId);

            CardUIIdList.Add(30);
            CardUIIdList.Add(31);
            CardUIIdList.Add(32);
            CardUIIdList.Add(33);
            CardUIIdList.Add(34);
            CardUIIdList.Add(35);
        }
        else
        {
            // Without data, the popup falls back to costume 30 with grade B and no reward item.
            Debug.Log("코스튬 정보 없음");

            nowCostumeId = 30;
            nowGradeStr = "B";

            nowEffectID = 0;
            nowEffectIDNum = 0;

            // nowCostumeId is 30 here, so both branches produce the same list 30, 31, 32, 33, 34,
            // 35.
            CardUIIdList.Add(nowCostumeId);
            CardUIIdList.Add(31);
            CardUIIdList.Add(32);
            CardUIIdList.Add(33);
            CardUIIdList.Add(34);
            CardUIIdList.Add(35);
        }

        #endregion

        // The equipped panel is the default view after a rebuild, whichever costume is worn.
        EquipedObject.SetActive(true);

        // SetCostumeUI must run with nowCostumeId between 30 and 35, because it indexes the key
        // arrays with nowCostumeId minus 30.
        SetCostumeUI();
        SetEquipedUI();
        SortCostumeCardUI();
    }

    /// <summary>
    /// Resets every slot's check, frame, lock, equipped and gauge objects, the wear button and the
    /// slider value to 0, then draws each card. Without the reset, markers from an earlier state,
    /// such as the previous worn check, would stay visible.
    /// </summary>
    void SortCostumeCardUI()
    {
        for (int i=0; i<CheckUI.Length; i++)
        {
            CheckUI[i].SetActive(false);
            CheckFrameUI[i].SetActive(false);
            UnLockUI[i].SetActive(false);
            EquipedUI[i].SetActive(false);
            GaugeUI[i].SetActive(false);
            WearAbleButtonObject[i].SetActive(false);
            CardGuageSlider[i].value = 0;
        }

        for(int i=0; i<CardUIIdList.Count; i++)
        {
            SetCardUI(i, CardUIIdList[i]);
        }
    }

    /// <summary>
    /// Queues COSTUME and FREE_GACHA and then closes, so the queued popups follow this one. When
    /// FREE_GACHA is already queued, it is also added at the front with AddFirst. The same tween
    /// and card tutorial guards as Close apply.
    /// </summary>
    public void GoToGacha()
    {
        if (isTween)
            return;

        if (CardTutorialObject.activeSelf)
        {
            //카드 튜토 빠져나감 못함.
            return;
        }

        if (POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP_TYPE.FREE_GACHA))
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.COSTUME);
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.POPUP_TYPE.FREE_GACHA);

            this.Close();
        }
        else
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.COSTUME);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.FREE_GACHA);

            this.Close();
        }
    }

    /// <summary>
    /// Draws one card in one of four states. Not owned: locked with a 0/required gauge, except
    /// costume 30, which gets the wear button and no lock. Owned with enough cards: wearable, with
    /// a full gauge. Owned with too few cards: a current/required gauge. Worn: check marks. Nothing
    /// is drawn while costumeInfo is null.
    /// </summary>
    void SetCardUI(int cardIdx, int costumeID)
    {
        if(costumeInfo != null)
        {
            CardUICharacterImage[cardIdx].sprite = Singleton<ImageManager>.Instance.GetIconImage(costumeID);
            
            // The grade and background sprites change only when a spec exists; otherwise the card
            // keeps its previous sprites.
            if(costumeInfo.specCostume.Find(x=>x.iid == costumeID) != null)
            {
                CardUIGradeImage[cardIdx].sprite = Singleton<ImageManager>.Instance.GetGradeImage(costumeInfo.specCostume.Find(x => x.iid == costumeID).card_grade);
                CardUIBackGroundImage[cardIdx].sprite = Singleton<ImageManager>.Instance.GetGradeBackImage(costumeInfo.specCostume.Find(x => x.iid == costumeID).card_grade);
            }

            if (costumeInfo.myCostumeList.Find(x=>x.iid == costumeID) == null)
            {
                UnLockUI[cardIdx].SetActive(true);

                if (costumeID == 30)
                {
                    UnLockUI[cardIdx].SetActive(false);
                    WearAbleButtonObject[cardIdx].SetActive(true);
                }
                else
                {
                    GaugeUI[cardIdx].SetActive(true);
               
                    // This line needs a spec for each unowned id from 31 to 35.
                    int itemCntToUnLock = costumeInfo.specCostume.Find(x => x.iid == costumeID).require_card;

                    GuageText[cardIdx].text = "0/" + itemCntToUnLock.ToString();

                    float value = 0f;
                    StartCoroutine(ShowGuageAni(cardIdx, value));
                }
            }
            else
            {
                if (costumeInfo.myCostumeList.Find(x => x.iid == costumeID).is_wear == 0)
                {
                    GaugeUI[cardIdx].SetActive(true);

                    if (costumeInfo.myCostumeList.Find(x => x.iid == costumeID).item_cnt >= costumeInfo.specCostume.Find(x => x.iid == costumeID).require_card)
                    {
                        //착용만 가능한 상태
                        Singleton<LocaleManager>.Instance.SetString(GuageText[cardIdx], "Popup_Button_Costume_Effect_Status_Now_Available");
                        WearAbleButtonObject[cardIdx].SetActive(true);
                        // Yellow gauge text (R 1, G 0.933, B 0) marks the wearable state, and the
                        // next branch sets it back to white. Both colors are set explicitly
                        // because the text objects are reused between redraws.
                        GuageText[cardIdx].color = new Color(((float)255 / (float)255), 0.933f, ((float)0 / (float)255), 1);

                        StartCoroutine(ShowGuageAni(cardIdx, 1));
                    }
                    else
                    {
                        //착용 불가능 상태
                        GuageText[cardIdx].color = new Color(((float)255 / (float)255), ((float)255 / (float)255), ((float)255 / (float)255), 1);

                        int currentValue = costumeInfo.myCostumeList.Find(x => x.iid == costumeID).item_cnt;
                        int maxValue = costumeInfo.specCostume.Find(x => x.iid == costumeID).require_card;

                        GuageText[cardIdx].text = currentValue.ToString() + "/" + maxValue.ToString();

                        // Example: 3 of 5 cards gives 0.6, and the text reads "3/5".
                        float value = (float)currentValue / (float)maxValue;
                        StartCoroutine(ShowGuageAni(cardIdx, value));
                    }                        
                }
                else
                {
                    //착용중

                    CheckUI[cardIdx].SetActive(true);
                    CheckFrameUI[cardIdx].SetActive(true);
                    EquipedUI[cardIdx].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.8 seconds, limits the target to at most 1 so that extra cards do not overfill the
    /// bar, and then tweens the slider to it over 1 second. Values below 0 are passed through as
    /// they are.
    /// </summary>
    IEnumerator ShowGuageAni(int idx, float value)
    {
        yield return new WaitForSeconds(0.8f);

        if (value > 1f)
        {
            value = 1f;
        }

        CardGuageSlider[idx].DOValue(value, 1f);
    }

    /// <summary>
    /// Shows the name, description and grade of nowCostumeId and replaces the idle effect.
    /// nowCostumeId must be from 30 to 35 because it indexes both the key arrays and the effect
    /// columns.
    /// </summary>
    void SetCostumeUI()
    {
        Singleton<LocaleManager>.Instance.SetString(WelrolinTitleText, costumeNameKey[nowCostumeId - 30]);
        Singleton<LocaleManager>.Instance.SetString(WelrolinDestText, costumeDestKey[nowCostumeId - 30]);
        GradeImage.sprite = Singleton<ImageManager>.Instance.GetGradeImage(nowGradeStr);

        // The IsSpawned check avoids despawning an instance that the pool has already taken back.
        if(WelrolinIdle != null && PoolManager.Pools["PoolManager_Welrolin"].IsSpawned(WelrolinIdle))
        {
            PoolManager.Pools["PoolManager_Welrolin"].Despawn(WelrolinIdle);
            WelrolinIdle = null;
        }

        // Rows of WelrolinIdleEffectName run in reverse feeling order, so a feeling of 3 picks row 0
        // and 0 picks row 3; the feeling must stay within 0..3. Columns are costume id minus 30.
        string name = WelrolinIdleEffectName[3 - (int)MetaContentsManager.Instance.stmManager.WelrolinFeeling, nowCostumeId - 30];
        WelrolinIdle = PoolManager.Pools["PoolManager_Welrolin"].Spawn(name);
        // The spawned effect is parented under Main, then placed at a fixed anchored position and
        // scaled to 0.9.
        WelrolinIdle.SetParent(Main.transform);
        WelrolinIdle.GetComponent<RectTransform>().anchoredPosition = new Vector2(-158f, 358f);
        WelrolinIdle.GetComponent<RectTransform>().localScale = new Vector3(0.9f, 0.9f, 0.9f);
    }

    /// <summary>
    /// Fills the equipped panel for nowCostumeId: the effect text, the reward icon and amount, and
    /// which of the claim, active-buff and charge objects is visible. The choice depends on
    /// myChargeRemainTime and on the worn item stored in LocalDataManager. Costume 30 never shows a
    /// claim, buff or charge object and may show the gacha button.
    /// </summary>
    void SetEquipedUI()
    {
        EquipedObject.SetActive(true);
        NonEquipedObject.SetActive(false);

        goBtnGotoGacha.SetActive(false);

        EquiptNormalBg.SetActive(false);
        EquiptItemBuffBg.SetActive(false);

        if (nowCostumeId > 30)
        {
            EquiptItemBuffBg.SetActive(true);           

            // Amounts of 1800 or more fill the effect text with whole minutes, so 5400 becomes 90.
            // Smaller amounts are passed in as they are.
            if (nowEffectIDNum >= 1800)
            {
                if (nowEffectIDNum >= 3600)
                {
                    EquipedEffectDestText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(costumeItemEffectKey[nowCostumeId - 30]), (nowEffectIDNum / 60).ToString() + string.Empty);
                }
                else
                {
                    EquipedEffectDestText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(costumeItemEffectKey[nowCostumeId - 30]), (nowEffectIDNum / 60).ToString() + string.Empty);
                }
            }
            else
            {
                EquipedEffectDestText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(costumeItemEffectKey[nowCostumeId - 30]), nowEffectIDNum);
            }
            
        }
        else
        {
            EquiptNormalBg.SetActive(true);

            Singleton<LocaleManager>.Instance.SetString(EquipedEffectDestText, costumeItemEffectKey[nowCostumeId - 30]);
        }

        // A reward id of 0 hides both the icon and the amount text and shows the normal object
        // instead.
        if (nowEffectID == 0)
        {
            EquipedItemImage.gameObject.SetActive(false);
            EquipedNormalObject.SetActive(true);

            EquipedItemText.gameObject.SetActive(false);
        }
        else
        {
            EquipedItemImage.gameObject.SetActive(true);
            EquipedNormalObject.SetActive(false);

            EquipedItemText.gameObject.SetActive(true);


            EquipedItemImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(nowEffectID);
        }

        // While a charge time runs, the buff object appears only when the stored worn item equals
        // this costume's reward_1; in every other case the charge object appears. With no charge
        // time, the claim object shows for any costume except 30.
        if (Singleton<NetworkManager>.Instance.myChargeRemainTime > 0)
        {
            if(GetNowCostumeItem() != 0)
            {
                CostuemSpec cSpec = costumeInfo.specCostume.Find(x => x.iid == nowCostumeId);

                if(cSpec != null)
                {
                    if(cSpec.reward_1 == GetNowCostumeItem())
                    {
                        EquipedClaimObject.SetActive(false);
                        EquipedItemBuffObject.SetActive(true);
                        EquipedChargeObject.SetActive(false);

                        EquipedItemBuffImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(cSpec.reward_1);

                    }
                    else
                    {
                        EquipedClaimObject.SetActive(false);
                        EquipedItemBuffObject.SetActive(false);
                        EquipedChargeObject.SetActive(true);
                    }
                }
                else
                {
                    EquipedClaimObject.SetActive(false);
                    EquipedItemBuffObject.SetActive(false);
                    EquipedChargeObject.SetActive(true);
                }           
            }
            else
            {
                EquipedClaimObject.SetActive(false);
                EquipedItemBuffObject.SetActive(false);
                EquipedChargeObject.SetActive(true);
            }
        }
        else
        {
            EquipedClaimObject.SetActive(nowCostumeId != 30);
            
            EquipedItemBuffObject.SetActive(false);
            EquipedChargeObject.SetActive(false);
        }

        // Costume 30 overrides the buff and charge objects set above. The gacha button needs
        // game_level at or above gacha_start_level, a successful gacha network flag, connectivity,
        // and no open tutorial. The A or B variant is chosen by whether freeGachaRemaintime is
        // zero or less.
        if(nowCostumeId == 30)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level && GameGlobalData.isSuccessGachaNetwork)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable && !OneCardGetTutorialObject.activeSelf && !isShowWearingTutorial && !isShowMaxTutorial)
                {
                    goBtnGotoGacha.SetActive(true);
                }

                if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                {
                    goBtnGotoGacha_A.SetActive(false);
                    goBtnGotoGacha_B.SetActive(true);
                }
                else
                {
                    goBtnGotoGacha_A.SetActive(true);
                    goBtnGotoGacha_B.SetActive(false);
                }
            }

            EquipedItemBuffObject.SetActive(false);
            EquipedChargeObject.SetActive(false);
        }

        // Example: 90 gives "x90", and 3600 gives "60min".
        if (nowEffectIDNum >= 1800)
        {
            EquipedItemText.text = (nowEffectIDNum / 60).ToString() + "min"; 
        }
        else
        {
            EquipedItemText.text = "x" + nowEffectIDNum.ToString();
        }
    }

    /// <summary>
    /// Switches to the not-worn panel for nowCostumeId. When isAbleEquipt is true (enough cards),
    /// it shows the wear button, unless a charge time runs, in which case the buff background
    /// replaces it. Otherwise it shows the card gauge and, under the same conditions as
    /// SetEquipedUI, the gacha button.
    /// </summary>
    void SetNonEquipedUI(bool isAbleEquipt)
    {
        NonEquiptNormalBg.SetActive(false);
        NonEquiptItemBuffBg.SetActive(false);

        var myItem = costumeInfo.myCostumeList.Find(x => x.iid == nowCostumeId);
        // The spec must exist because require_card is read below without a null check. ClickCardUI
        // calls this method only after finding the spec.
        var costumeItem = costumeInfo.specCostume.Find(x => x.iid == nowCostumeId);

        if (isAbleEquipt)
        {
            EquiptAbleObject.SetActive(true);
            EquiptGuageObject.SetActive(false);

            goBtnGotoGacha.SetActive(false);

            if (Singleton<NetworkManager>.Instance.myChargeRemainTime > 0)
            {
                NonEquiptItemBuffBg.SetActive(true);
                EquiptAbleObject.SetActive(false);
            }
            else
            {
                NonEquiptNormalBg.SetActive(true);
            }
        }
        else
        {
            NonEquiptNormalBg.SetActive(true);
            EquiptAbleObject.SetActive(false);
            EquiptGuageObject.SetActive(true);

            goBtnGotoGacha.SetActive(false);

            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level && GameGlobalData.isSuccessGachaNetwork)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable && !OneCardGetTutorialObject.activeSelf && !isShowWearingTutorial && !isShowMaxTutorial)
                {
                    goBtnGotoGacha.SetActive(true);
                }

                if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                {
                    goBtnGotoGacha_A.SetActive(false);
                    goBtnGotoGacha_B.SetActive(true);
                }
                else
                {
                    goBtnGotoGacha_A.SetActive(true);
                    goBtnGotoGacha_B.SetActive(false);
                }
            }
        }

        if (nowCostumeId == 30)
        {
            NonEquiptItemImage.gameObject.SetActive(false);
            NonEquipedNormalObject.SetActive(true);

            NonEquiptItemText.gameObject.SetActive(false);
        }
        else
        {
            NonEquiptItemImage.gameObject.SetActive(true);
            NonEquipedNormalObject.SetActive(false);

            NonEquiptItemText.gameObject.SetActive(true);
        }

        // Panels are switched only after the buttons are set, and every path leaves only the
        // not-worn panel visible.
        EquipedObject.SetActive(false);
        NonEquipedObject.SetActive(true);

        if (nowCostumeId > 30)
        {
            if (nowEffectIDNum >= 1800)
            {
                NonEquiptDestText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(costumeItemEffectKey[nowCostumeId - 30]), (nowEffectIDNum / 60).ToString());
            }
            else
            {
                NonEquiptDestText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(costumeItemEffectKey[nowCostumeId - 30]), nowEffectIDNum);
            }
          
        }
        else
        {
            Singleton<LocaleManager>.Instance.SetString(NonEquiptDestText, costumeItemEffectKey[nowCostumeId - 30]);
        } 
        
        NonEquiptItemImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(nowEffectID);

        if (nowEffectIDNum >= 1800)
        {
            NonEquiptItemText.text = (nowEffectIDNum / 60).ToString() + "min";
        }
        else
        {
            NonEquiptItemText.text = "x" + nowEffectIDNum.ToString();
        }

        // For an owned costume, DOKill stops any tween left from an earlier click, then the gauge
        // animates from 0 to item_cnt / require_card, so 2 of 4 gives 0.5. For an unowned costume,
        // the gauge is reset to 0 with no tween.
        if (myItem != null)
        {
            float value = (float)myItem.item_cnt / (float)costumeItem.require_card;
            NonEquiptSlider.DOKill();
            NonEquiptSlider.value = 0f;
            NonEquiptSlider.DOValue(value, 1f);
            NonEquiptSliderText.text = myItem.item_cnt.ToString() + "/" + costumeItem.require_card.ToString();
        }
        else
        {
            NonEquiptSlider.DOKill();
            NonEquiptSlider.value = 0f;
            NonEquiptSliderText.text = "0/" + costumeItem.require_card.ToString();

        }

        // For costume 30, the gacha button checks run again and the wear button is always hidden,
        // which overrides the isAbleEquipt branch above.
        if(nowCostumeId == 30)
        {
            NonEquiptNormalBg.SetActive(true);
            NonEquiptItemBuffBg.SetActive(false);

            EquipedObject.SetActive(false);

            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level && GameGlobalData.isSuccessGachaNetwork)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable && !OneCardGetTutorialObject.activeSelf && !isShowWearingTutorial && !isShowMaxTutorial)
                {
                    goBtnGotoGacha.SetActive(true);
                }

                if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                {
                    goBtnGotoGacha_A.SetActive(false);
                    goBtnGotoGacha_B.SetActive(true);
                }
                else
                {
                    goBtnGotoGacha_A.SetActive(true);
                    goBtnGotoGacha_B.SetActive(false);
                }
            }

            EquiptAbleObject.SetActive(false);
        }

        // Uses the same buff-or-charge choice as SetEquipedUI. When the charge time is zero or
        // less, this block leaves both objects as they were.
        if (Singleton<NetworkManager>.Instance.myChargeRemainTime > 0)
        {
            if(GetNowCostumeItem() != 0)
            {
                if (costumeItem != null)
                {
                    if (costumeItem.reward_1 == GetNowCostumeItem())
                    {
                        NonEquipedItemBuffObject.SetActive(true);
                        NonEquipedChargeObject.SetActive(false);

                        NonEquipedItemBuffImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(costumeItem.reward_1);

                    }
                    else
                    {
                        NonEquipedItemBuffObject.SetActive(false);
                        NonEquipedChargeObject.SetActive(true);
                    }
                }
                else
                {
                    NonEquipedItemBuffObject.SetActive(false);
                    NonEquipedChargeObject.SetActive(true);
                }
            }
            else
            {
                NonEquipedItemBuffObject.SetActive(false);
                NonEquipedChargeObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Selects card slot idx and returns at once if it already shows the current id. It moves the
    /// selection frame, copies the spec's id, grade and reward into the now* fields, and closes the
    /// card tutorial. It then picks a panel: not owned or short of cards gives
    /// SetNonEquipedUI(false), enough cards and not worn gives SetNonEquipedUI(true), and worn
    /// gives SetEquipedUI. Without a spec, only the frame moves.
    /// </summary>
    public void ClickCardUI(int idx)
    {
        if (CardUIIdList[idx] == nowCostumeId)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        for(int i=0; i<CheckFrameUI.Length; i++)
        {
            CheckFrameUI[i].SetActive(false);
        }

        CheckFrameUI[idx].SetActive(true);


        var costumeItem = costumeInfo.specCostume.Find(x => x.iid == CardUIIdList[idx]);
        var myitem = costumeInfo.myCostumeList.Find(x => x.iid == CardUIIdList[idx]);

        if (costumeItem != null)
        {
            // 터치한 코스튬 아이템 정보를 가지고 있다.
            nowCostumeId = costumeItem.iid;
            nowGradeStr = costumeItem.card_grade;
            nowEffectIDNum = costumeItem.reward_1_num;

            nowEffectID = costumeItem.reward_1;

            if (CardTutorialObject.activeSelf)
            {
                CardTutorialObject.SetActive(false);
            }

            if (myitem == null)
            {
                SetNonEquipedUI(false);
            }
            else
            {
                if(myitem.is_wear == 0)
                {
                    if(myitem.item_cnt >= costumeItem.require_card)
                    {
                        SetNonEquipedUI(true);
                    }
                    else
                    {
                        SetNonEquipedUI(false);
                    }  
                }
                else
                {
                    SetEquipedUI();
                }
            }

            // Runs after the panel builders so the name, grade and idle effect match the newly
            // selected costume.
            SetCostumeUI();
        }
    }

    /// <summary>
    /// The argument is a card slot index passed to ClickCardUI, and the id sent to the server is
    /// the costume now in nowCostumeId. The loading animation stays until CompleteWear or
    /// FailedWear turns it off.
    /// </summary>
    public void ClaimWearCostume(int id)
    {
        ClickCardUI(id);

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        Singleton<NetworkManager>.Instance.SetWearCostume(nowCostumeId, CompleteWear, FailedWear);

        // Wearing while an explain tutorial is open closes all tutorials and sets
        // isShowMaxTutorial, so CompleteWear opens the item tutorial next.
        if (CostumeExplainTutorialObject[0].activeSelf || CostumeExplainTutorialObject[1].activeSelf || CostumeExplainTutorialObject[2].activeSelf
            || CostumeExplainTutorialObject[3].activeSelf || CostumeExplainTutorialObject[4].activeSelf)
        {
            isShowMaxTutorial = true;
            isShowWearingTutorial = false;

            CardTutorialObject.SetActive(false);
            CostumeExplainTutorialObject[0].SetActive(false);
            CostumeExplainTutorialObject[1].SetActive(false);
            CostumeExplainTutorialObject[2].SetActive(false);
            CostumeExplainTutorialObject[3].SetActive(false);
            CostumeExplainTutorialObject[4].SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds from fresh data, so the newly worn costume becomes nowCostumeId and gets the worn
    /// check. It then refreshes the stage's idle effect.
    /// </summary>
    void CompleteWear()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        InitPopup();

        if (isShowMaxTutorial)
        {
            isShowMaxTutorial = false;

            GetItemTutorialObect.SetActive(true);
        }

        Singleton<StageManager>.Instance.stageRectOcclusion.ShowWelrolinIdleFX();
    }

    /// <summary>
    /// Ends the loading animation, closes the popup and queues a FAIL popup.
    /// </summary>
    void FailedWear(string message)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        this.Close();

        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.FAIL);
    }


    /// <summary>
    /// Requests the reward for nowCostumeId; the result arrives in CompleteClaimItem or
    /// FailedClaimItem. An open item tutorial is hidden as soon as the request is sent.
    /// </summary>
    public void ClaimItem()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<NetworkManager>.Instance.ClaimCostumeItem(nowCostumeId, CompleteClaimItem, FailedClaimItem);
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        if (GetItemTutorialObect.activeSelf)
        {
            GetItemTutorialObect.SetActive(false);
        }
    }
    /// <summary>
    /// Applies the claimed reward to LifeManager. The code checks four groups of reward ids, each
    /// with a flag and a time counter. If the flag is already 1, the amount is added to the time;
    /// otherwise the tick is initialised and the flag set first. Example: reward 16 with amount 600
    /// while isTurtleBuff is 0 calls InitTurtleTick, sets the flag to 1 and adds 600 to
    /// TurtleBuffTime. Each group also stores the reward as the worn item, which the panels and
    /// Update read.
    /// </summary>
    void CompleteClaimItem(CostumeReward reward)
    {
        Singleton<FacebookManager>.Instance.SendAppEventCostumeEffect(nowCostumeId);

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);

        Debug.LogFormat("요청 성공 : {0}, {1}, {2}", reward.iid, reward.reward_1, reward.reward_1_num);

        if (reward.reward_1 == 10 || reward.reward_1 == 11 || reward.reward_1 == 12)
        {
            if(Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                Singleton<LifeManager>.Instance.freeFeedTime += reward.reward_1_num;
            }
            else
            {
                Singleton<LifeManager>.Instance.InitLifeTick();
                Singleton<LifeManager>.Instance.isFreeLife = 1;
                Singleton<LifeManager>.Instance.freeFeedTime += reward.reward_1_num;
            }
           
            SetNowCostumeItem(reward.reward_1);
        }
        else if(reward.reward_1 == 16||reward.reward_1 == 18 || reward.reward_1 == 20)
        {
            if (Singleton<LifeManager>.Instance.isTurtleBuff == 1)
            {
                Singleton<LifeManager>.Instance.TurtleBuffTime += reward.reward_1_num;
            }
            else
            {
                Singleton<LifeManager>.Instance.InitTurtleTick();
                Singleton<LifeManager>.Instance.isTurtleBuff = 1;
                Singleton<LifeManager>.Instance.TurtleBuffTime += reward.reward_1_num;
            }

            SetNowCostumeItem(reward.reward_1);
        }
        else if (reward.reward_1 == 17 || reward.reward_1 == 19 || reward.reward_1 == 21)
        {
            if (Singleton<LifeManager>.Instance.isUFOBuff == 1)
            {
                Singleton<LifeManager>.Instance.UFOBuffTime += reward.reward_1_num;
            }
            else
            {
                Singleton<LifeManager>.Instance.InitUFOTick();
                Singleton<LifeManager>.Instance.isUFOBuff = 1;
                Singleton<LifeManager>.Instance.UFOBuffTime += reward.reward_1_num;
            }

            SetNowCostumeItem(reward.reward_1);
        }
        else if(reward.reward_1 == 9 || reward.reward_1 == 22)
        {
            if (Singleton<LifeManager>.Instance.isOneMoveBuff == 1)
            {
                Singleton<LifeManager>.Instance.OneMoveBuffTime += reward.reward_1_num;
            }
            else
            {
                Singleton<LifeManager>.Instance.InitOneMoveTick();
                Singleton<LifeManager>.Instance.isOneMoveBuff = 1;
                Singleton<LifeManager>.Instance.OneMoveBuffTime += reward.reward_1_num;
            }

            SetNowCostumeItem(reward.reward_1);
        }

        // The icon is set before SetEquipedUI so the buff object, if it becomes visible, already
        // shows the claimed reward.
        EquipedItemBuffImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(reward.reward_1);

        SetEquipedUI();


        // Both branches use the same earn effect from the equipped item image; they differ only in
        // the target pivot.
        if (reward.reward_1 == 2 || reward.reward_1 == 3 || reward.reward_1 == 4 || reward.reward_1 == 5 || reward.reward_1 == 15)
        {
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(EquipedItemImage.transform, Singleton<ImageManager>.Instance.GetIconImage(reward.reward_1), 1, 1.5f, EquipedItemImage.transform.position, trPivotEarnedBottom.position, 0.1f, 0.15f, 1f);
        }
        else
        {
            Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(EquipedItemImage.transform, Singleton<ImageManager>.Instance.GetIconImage(reward.reward_1), 1, 1.5f, EquipedItemImage.transform.position, trPivotEarnedTop.position, 0.1f, 0.15f, 1f);
        }
    }
    /// <summary>
    /// Ends the loading animation, closes the popup and queues a FAIL popup.
    /// </summary>
    void FailedClaimItem(int id)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        this.Close();

        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.FAIL);
    }

    public void SetCostumeCardUI()
    {

    }

    /// <summary>
    /// Handler for GameUtils.lastCostumeIIDResetNotification, subscribed from ShowPopup until
    /// Close. It redraws only the equipped panel.
    /// </summary>
    void OnCostumeWareItemReset()
    {
        SetEquipedUI();
    }

    /// <summary>
    /// Runs only while Switch is active. A positive charge time updates the countdown texts every
    /// frame; once it is zero or below, InitPopup runs once through isPageCheck. Buff time texts
    /// are then refreshed from LifeManager, and the popup is rebuilt when their times run out.
    /// </summary>
    void Update()
    {
        if(Switch.activeSelf)
        {
            if(Singleton<NetworkManager>.Instance.myChargeRemainTime > 0)
            {
                RemainSaleTimeCal(Singleton<NetworkManager>.Instance.myChargeRemainTime);
                isPageCheck = false;
            }  
            else
            {
                if (!isPageCheck)
                {
                    InitPopup();
                    isPageCheck = true;
                }
            }

            //추가한 버프별로 UI 갱신
            if (Singleton<LifeManager>.Instance.isOneMoveBuff == 1)
            {
                EquipedItemBuffTimeText.text = Singleton<LifeManager>.Instance.RefreshOneMoveTime();
                NonEquipedItemBuffTimeText.text = Singleton<LifeManager>.Instance.RefreshOneMoveTime();

                if (Singleton<LifeManager>.Instance.OneMoveBuffTime <= 0)
                {
                    InitPopup();
                }
            }

            // The worn item stored by CompleteClaimItem decides whether the life time text is
            // written into both buff time fields.
            if (Singleton<LocalDataManager>.Instance.GetCostumeWearItem() == 10 || Singleton<LocalDataManager>.Instance.GetCostumeWearItem() == 11 || Singleton<LocalDataManager>.Instance.GetCostumeWearItem() == 12)
            {
                EquipedItemBuffTimeText.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
                NonEquipedItemBuffTimeText.text = Singleton<LifeManager>.Instance.RefreshLifeTime();

                if (Singleton<LifeManager>.Instance.isOneMoveBuff == 1 && Singleton<LifeManager>.Instance.freeFeedTime <= 0)
                {
                    InitPopup();
                }
            }
        }
    }

    /// <summary>
    /// Formats a number of seconds as HH:MM:SS, or as "nD HH:MM:SS" from 100 hours on, and writes
    /// it to both countdown texts. Example: 3725 gives 01:02:05, and 400000 gives 111 hours, which
    /// becomes "4D 15:06:40".
    /// </summary>
    void RemainSaleTimeCal(int time)
    {
        string sec;

        int txt_sec = (time % 60);
        sec = txt_sec.ToString();

        // Single-digit seconds and minutes are padded to two characters, so 5 becomes "05".
        if (sec.Length == 1)
        {
            sec = "0" + sec;
        }

        time = time / 60;

        string min;

        int txt_min = (time % 60);
        min = txt_min.ToString();

        if (min.Length == 1)
        {
            min = "0" + min;
        }

        time = time / 60;

        // Up to 99 hours stay in the hour field; from 100 hours on, whole days are split off and
        // the hour field keeps the remainder modulo 24.
        if (time < 100)
        {
            string hour = time.ToString();

            if (hour.Length == 1)
            {
                hour = "0" + hour;
            }

            EquipedChargeText.text = hour + ":" + min + ":" + sec;
            NonEquiptBgRemainTimeText.text = hour + ":" + min + ":" + sec;
        }

        else
        {
            string hour = (time % 24).ToString();

            if (hour.Length == 1)
            {
                hour = "0" + hour;
            }

            time = time / 24;
            string day = time.ToString() + "D ";

            EquipedChargeText.text = day + hour + ":" + min + ":" + sec;
            NonEquiptBgRemainTimeText.text = day + hour + ":" + min + ":" + sec;
        }
    }

    /// <summary>
    /// Hides the gacha tutorial. Once it is closed, the next panel redraw can show the gacha button
    /// again.
    /// </summary>
    public void ClickCloseTutorial()
    {
        OneCardGetTutorialObject.SetActive(false);
    }

    /// <summary>
    /// Reads the worn item stored in LocalDataManager, which CompleteClaimItem writes and both
    /// panel builders compare with reward_1.
    /// </summary>
    int GetNowCostumeItem()
    {
        return Singleton<LocalDataManager>.Instance.GetCostumeWearItem();
    }

    /// <summary>
    /// Stores the claimed reward id as the worn item, which drives the buff display in the panels
    /// and the timer text in Update.
    /// </summary>
    void SetNowCostumeItem(int id)
    {
        Singleton<LocalDataManager>.Instance.SetCostumeWearItem(id);
    }
}

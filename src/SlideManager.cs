/*
 * Runs the in-game presentation around a level: the start popup, the finale effect and the fail
 * effect. ShowSlide_GameStart runs a coroutine that shows a start popup chosen by game mode and
 * goal. When a booster is offered, it places a booster ad UI under that popup. After a timed wait,
 * ClosingSlider closes both, and 0.8 seconds later SetReadyToPlay hands control to GameManager.
 * The wait handle and booster references are shared between these steps, so a skip click can cut
 * the wait short. The finale and fail effects each block input, spawn a pooled effect, and clean
 * up after a timer or a skip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PathologicalGames;
using UniRx;



// 슬라이더 테마 정보
public class SlideManager : Singleton<SlideManager> {

    public GameObject slide_Start;
    public GameObject FailSkipObject;

    /// <summary>
    /// Handle of the wait before the start popup closes, kept so StopSlideWating can cancel it when
    /// the booster is skipped.
    /// </summary>
    private Coroutine CoroutineSlideWaiting;

    /// <summary>
    /// Booster ad UI spawned under the start popup; set only when a booster is offered, and read by
    /// ClosingSlider to tear it down.
    /// </summary>
    private Transform  boosterAD;
    private InGameStartBoosterAD boosterUI;
    /// <summary>
    /// Fail effect instance, despawned by whichever of startFailAnimation or SkipFailAnimation
    /// reaches it first and then set to null.
    /// </summary>
    private Transform failSpawn;

    /// <summary>
    /// Protected, so the manager is reached through Singleton&lt;SlideManager&gt;.Instance instead
    /// of being constructed directly.
    /// </summary>
    protected SlideManager(){}

    /// <summary>
    /// Silences all audio, plays the finale sound and blocks input while two pooled effects play,
    /// then restores the level BGM and hands off to GameManager.ShowFinaleReal.
    /// </summary>
    public void ShowFinaleEffect()
    {
        AudioManager.StopAll();
        AudioManager.PlayEffect(SoundCommon.FINALE_TOYPARTY, false);
        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);

        Transform SpawnedBackground = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Finale_SA");
        Transform MainEffect = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_Finale");

        SpawnedBackground.localPosition = new Vector3(0,0,-1300);
        MainEffect.localPosition = new Vector3(0,0,-1000);

        SpawnedBackground.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        MainEffect.localScale = new Vector3(0.01f, 0.01f, 0.01f);//먼저 숨김

        // UniRx timer: cleanup and the handoff run 3.5 seconds after the effect starts, on
        // subscription.
        Observable.Timer(TimeSpan.FromSeconds(3.5)).Subscribe(_ => {
            if(GameGlobalData.isTreauseLevel)
            {
                AudioManager.PlayBGM(SoundCommon.INGAME_BGM_TREASURE, true);
                
            }else{
                // BGM index 0 picks INGAME_BGM; any other value picks INGAME_BGM_2.
                if (Singleton<GamePlay>.Instance.ingameBGMIdx == 0)
                {
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM, true);
                }
                else
                {
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM_2, true);
                }
            }
            // IsSpawned guards against despawning an effect that is already back in the pool.
            if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(SpawnedBackground))
            {
                PoolManager.Pools["PoolManager_GameUI"].Despawn(SpawnedBackground);
            }
            if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(MainEffect))
            {
                PoolManager.Pools["PoolManager_GameUI"].Despawn(MainEffect);
            }

            GameGlobalData.isFinale = true;
            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
            Singleton<GameManager>.Instance.ShowFinaleReal();
        });
    }


    public void ShowSlide_GameStart() {
        StartCoroutine(
            showslideGameStart()
        );
    }

    /// <summary>
    /// Timing, without a booster: 0.3 s, popup, 0.5 s, 1.5 s wait, close, 0.8 s, input starts, so
    /// about 3.1 s in total. With a booster, the 1.5 s becomes 5.0 s, giving about 6.6 s.
    /// </summary>
    IEnumerator showslideGameStart() {

        Debug.Log("[목표 슬라이드 연출] - 시작");
        // 시작 점수 연출 및 노출
        Singleton<ScoreManager>.Instance.AddScore(0);

        yield return new WaitForSeconds(0.3f);

        var pivotBooster = ShowSliderPopup();

        yield return new WaitForSeconds(0.5f);
        
        // 부스터UI 활성화
        var showBooster = Singleton<MetaContentsManager>
                .Instance.ingameAdBoosterManager.IsBoosterAvailable(GameGlobalData.NowPlayLevel);
        
        float sliderWaitTime = 1.5f;

        // The booster appears only when it is available for the current level and the chosen popup
        // provides an anchor; a failed spawn or a missing component leaves the wait at 1.5 s.
        if (showBooster && pivotBooster != null)
        {
            boosterAD = PoolManager.Pools["PoolManager_Popup"].Spawn("InGameStartBooster");

            if(boosterAD != null)
            {
                boosterUI = boosterAD.GetComponent<InGameStartBoosterAD>();

                if(boosterUI != null)
                {
                    boosterUI.Initialize();
                    GameUtils.ShowPopupBlocker(true);
                    boosterAD.SetParent(pivotBooster);
                    boosterAD.localPosition = Vector3.zero;
                    boosterAD.localScale = Vector3.one;

                    // The longer wait gives the player time to act on the booster offer before the
                    // popup closes on its own.
                    sliderWaitTime = 5.0f;
                }
            }
        }

        // The handle is stored so OnClickSkipBooster can cancel this wait.
        CoroutineSlideWaiting = StartCoroutine(Timer(sliderWaitTime, ClosingSlider));

    }

    /// <summary>
    /// Reached either from the timer or from a skip click. It closes the popup and, if a booster
    /// was spawned, terminates its UI, hides the popup blocker and returns it to the pool.
    /// </summary>
    void ClosingSlider()
    {
        CloseSliderPopup();

        if(boosterAD != null)
        {
            if(boosterUI != null)
            {
                boosterUI.Terminate();
            }

            GameUtils.ShowPopupBlocker(false);
            boosterAD.gameObject.SetActive(false);
            // Moved back under the pool's own transform before despawning, so it no longer hangs
            // under the popup's anchor.
            boosterAD.SetParent(PoolManager.Pools["PoolManager_Popup"].transform);
            PoolManager.Pools["PoolManager_Popup"].Despawn(boosterAD);
        }

        StartCoroutine(Timer(0.8f, SetReadyToPlay));
    }

    /// <summary>
    /// Waits the given seconds and then runs the callback; a null callback just ends the wait.
    /// </summary>
    IEnumerator Timer(float sec, Action OnFinish)
    {
        yield return new WaitForSeconds(sec);

        if (OnFinish != null) {
            OnFinish();
        }
    }

    /// <summary>
    /// The pending wait is stopped first so the timer cannot call ClosingSlider a second time.
    /// </summary>
    public void OnClickSkipBooster()
    {
        StopSlideWating();
        ClosingSlider();
    }

    public void StopSlideWating(){
        if(CoroutineSlideWaiting != null)
            StopCoroutine(CoroutineSlideWaiting);
    }


    /// <summary>
    /// Picks one popup: game mode is checked first, then the goal flags in this order, with the
    /// plain popup as the fallback. Returns that popup's booster anchor, which may be null.
    /// </summary>
    Transform ShowSliderPopup()
    {
        AudioManager.PlayEffect(SoundCommon.INGAME_START_POPUP, false);

        Transform anchorBooster = null;

        if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            PopupSingleton<InGameStartPopup_Paper>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_Paper>.Instance.pivotBoosterAD;
        }
        else if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
        {
            PopupSingleton<InGameStartPopup_Pogo>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_Pogo>.Instance.pivotBoosterAD;
        }
        else if(Singleton<GoalManager>.Instance.isJackCollect)
        {
            PopupSingleton<InGameStartPopup_Jack>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_Jack>.Instance.pivotBoosterAD;
        }
        else if(Singleton<GoalManager>.Instance.isLegoCollect)
        {
            PopupSingleton<InGameStartPopup_Block>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_Block>.Instance.pivotBoosterAD;
        }
        else if(Singleton<GoalManager>.Instance.isPocketCollect)
        {
            PopupSingleton<InGameStartPopup_PocketBall>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_PocketBall>.Instance.pivotBoosterAD;
        }
        else if(Singleton<GoalManager>.Instance.isTopSpinCollect)
        {
            PopupSingleton<InGameStartPopup_TopSpin>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_TopSpin>.Instance.pivotBoosterAD;
        }
        else if(Singleton<GoalManager>.Instance.isSlimeCollect)
        {
            PopupSingleton<InGameStartPopup_Slime>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup_Slime>.Instance.pivotBoosterAD;
        }
        else
        {
            PopupSingleton<InGameStartPopup>.Instance.ShowPopup();
            anchorBooster = PopupSingleton<InGameStartPopup>.Instance.pivotBoosterAD;
        }

        return anchorBooster;
    }

    /// <summary>
    /// Must test the same conditions in the same order as ShowSliderPopup, so the popup that was
    /// opened is the one closed. That holds only if mode and goal flags do not change in between.
    /// </summary>
    void CloseSliderPopup()
    {
        AudioManager.PlayEffect(SoundCommon.POPUP_CLOSE, false);

        if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            PopupSingleton<InGameStartPopup_Paper>.Instance.Close();
        }
        else if(GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
        {
            PopupSingleton<InGameStartPopup_Pogo>.Instance.Close();
        }
        else if(Singleton<GoalManager>.Instance.isJackCollect)
        {
            PopupSingleton<InGameStartPopup_Jack>.Instance.Close();
        }
        else if(Singleton<GoalManager>.Instance.isLegoCollect)
        {
            PopupSingleton<InGameStartPopup_Block>.Instance.Close();
        }
        else if(Singleton<GoalManager>.Instance.isPocketCollect)
        {
            PopupSingleton<InGameStartPopup_PocketBall>.Instance.Close();
        }
        else if(Singleton<GoalManager>.Instance.isTopSpinCollect)
        {
            PopupSingleton<InGameStartPopup_TopSpin>.Instance.Close();
        }
        else if(Singleton<GoalManager>.Instance.isSlimeCollect)
        {
            PopupSingleton<InGameStartPopup_Slime>.Instance.Close();
        }
        else
        {
            PopupSingleton<InGameStartPopup>.Instance.Close();
        }
    }

    /// <summary>
    /// Challenge levels pass OnReadyToStartComplet as a callback to the challenge effect. Other
    /// levels start their BGM and call it directly.
    /// </summary>
    void SetReadyToPlay()
    {
        Debug.Log("[목표 슬라이드 연출] - 입력 시작");
        if (!GameGlobalData.isChallenge)
        {
            if (GameGlobalData.isTreauseLevel)
            {
                AudioManager.PlayBGM(SoundCommon.INGAME_BGM_TREASURE, false);
            }
            else
            {
                if (Singleton<GamePlay>.Instance.ingameBGMIdx == 0)
                {
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM, false);
                }
                else
                {
                    AudioManager.PlayBGM(SoundCommon.INGAME_BGM_2, false);
                }
            }
            Singleton<GameManager>.Instance.OnReadyToStartComplet();
        }
        else
        {
            Singleton<ScoreManager>.Instance.ShowChallengeFX(Singleton<GameManager>.Instance.OnReadyToStartComplet);
        }

    }

    //Fail스킵 오브젝트 활성화.
    public void ShowFailEffect()
    {
            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);
            failSpawn = PoolManager.Pools["PoolManager_GameUI"].Spawn("FX_FailAni");
            AudioManager.StopAll();
            AudioManager.PlayEffect(SoundCommon.FAIL_ANIMATION, false);
            failSpawn.localPosition = new Vector3(0, 0, -1300);
            failSpawn.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            FailSkipObject.SetActive(true);
            Singleton<FacebookManager>.Instance.SendAppEventFailSkip("Show Fail Animation");
            // Started by name so SkipFailAnimation can stop it with StopCoroutine by the same
            // string.
            StartCoroutine("startFailAnimation");
    }

    /// <summary>
    /// After 4.5 seconds, hides the skip button, returns the effect to the pool, unblocks input and
    /// opens the treasure or normal fail popup.
    /// </summary>
    IEnumerator startFailAnimation()
    {
        yield return new WaitForSeconds(4.5f);
        FailSkipObject.SetActive(false);
        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(failSpawn))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(failSpawn);
            failSpawn = null;
        }
        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
        
        //Show Fail Popup
        AudioManager.PlayBGM(SoundCommon.INGAME_FAIL_POPUP, false);

        if( GameGlobalData.isTreauseLevel )
        {
            PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup();
        }
        else
        {
            PopupSingleton<LevelFailPopup>.Instance.ShowPopup();
        }

    }
    /// <summary>
    /// Performs the same closing steps at once. Stopping the named coroutine first keeps the fail
    /// popup from opening a second time when the timer ends.
    /// </summary>
    public void SkipFailAnimation()
    {
        Singleton<FacebookManager>.Instance.SendAppEventFailSkip("Click Skip Animation");
        FailSkipObject.SetActive(false);
        StopCoroutine("startFailAnimation");
        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(failSpawn))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(failSpawn);
            failSpawn = null;
        }
        Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(false);
        
        //Show Fail Popup
        AudioManager.PlayBGM(SoundCommon.INGAME_FAIL_POPUP, false);

        if( GameGlobalData.isTreauseLevel )
        {
            PopupSingleton<LevelTreasureFailPopup>.Instance.ShowPopup();
        }
        else
        {
            PopupSingleton<LevelFailPopup>.Instance.ShowPopup();
        }
    }
}

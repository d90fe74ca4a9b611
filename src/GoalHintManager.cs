/*
 * Shows a goal hint effect on the remaining target tiles once the player has sat idle at the
 * input-ready point for a set time and few goals remain. Initialize subscribes to the
 * TimelineManager event property, and every change reaches OnTileLineChange; on ReadyInput it
 * either starts the wait timer or shows a hint that was held back. When the timer ends, the hint
 * shows if the timeline is still at ReadyInput and is deferred otherwise. ResetHint and StopHint
 * both go through OnUserAction, which cancels the timer, drops a deferred hint, or removes a shown
 * hint. Spawned effects are kept in a list so they can be returned to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using PathologicalGames;

public class GoalHintManager : MonoBehaviour
{
    /// <summary>
    /// Life cycle of one hint: READY waits for ReadyInput, TICKING counts down, WAIT_FOR_SHOW_HINT
    /// holds a finished countdown until the next ReadyInput, and SHOW_HINT has effects on screen.
    /// </summary>
    public enum State
    {
        READY
        ,TICKING
        ,SHOW_HINT
        ,WAIT_FOR_SHOW_HINT
    }

    /// <summary>
    /// Starts as READY, because that is the first enum member and so the default value.
    /// </summary>
    State state;
    /// <summary>
    /// Handle of the running wait coroutine, kept so StopTimer can cancel it.
    /// </summary>
    Coroutine coroutineHintWaitTimer;
    readonly string FX_NAME = "FX_CollectObjectHint";
    SpawnPool pool;
    /// <summary>
    /// Effects spawned for the hint now on screen; DespanwFX empties it.
    /// </summary>
    List<GameObject> listSpawnedFX = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        // Only DespanwFX uses this cached pool. If Start has not run, despawning is skipped but
        // the list is still cleared.
        pool = PoolManager.Pools["PoolManager_GameEffect"];
    }

    /// <summary>
    /// Runs on every change of the timeline event; any event type other than ReadyInput is ignored.
    /// </summary>
    public void OnTileLineChange(TimelineManager.EventType eventType)
    {
        if (eventType == TimelineManager.EventType.ReadyInput)
        {
            OnReadyInput();
        }
    }

    /// <summary>
    /// In TICKING and SHOW_HINT a repeated ReadyInput does nothing, so the countdown is not
    /// restarted and effects are not spawned twice.
    /// </summary>
    void OnReadyInput()
    {
        if (state == State.READY)
        {
            StartTimer();
        }
        else if (state == State.WAIT_FOR_SHOW_HINT)
        {
            ShowHint();
        }
    }

    /// <summary>
    /// Leaves READY unchanged. In SHOW_HINT it hides the hint and may start a new countdown at
    /// once.
    /// </summary>
    void OnUserAction()
    {
        if (state == State.TICKING)
        {
            StopTimer();
        }
        else if (state == State.WAIT_FOR_SHOW_HINT)
        {
            state = State.READY;
        }
        else if (state == State.SHOW_HINT)
        {
            OnShowHintFinished();
        }

    }

    void StartTimer()
    {
        if (!HintConditionCheck())
        {
            // Staying READY means the conditions are checked again on the next ReadyInput.
            state = State.READY;
            return;
        }
        state = State.TICKING;
        // The wait lasts GOALHINT_WAIT_TIME seconds. WaitForSeconds runs on scaled time, so a time
        // scale of zero holds the countdown.
        coroutineHintWaitTimer = StartCoroutine(Timer(GameGlobalData.GOALHINT_WAIT_TIME, OnTickingFinished));
    }

    void OnTickingFinished()
    {
        // The timeline may have left ReadyInput during the wait, so the hint is deferred until
        // OnReadyInput sees it come back.
        if (Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput)
        {
            ShowHint();
        }
        else
        {
            state = State.WAIT_FOR_SHOW_HINT;
        }
    }

    IEnumerator Timer(float time, System.Action OnTimeUp)
    {
        yield return new WaitForSeconds(time);
        OnTimeUp();
    }

    void StopTimer()
    {
        // With no handle it only resets the state to READY.
        if (coroutineHintWaitTimer != null)
        {
            StopCoroutine(coroutineHintWaitTimer);
        }
        state = State.READY;
    }

    #region Goal Hint
    void SpawnHintFX(Transform target)
    {
        Transform sp = PoolManager.Pools["PoolManager_GameEffect"].Spawn(FX_NAME);
        // Places the effect 100 units along negative Z from the tile and rotates it -90 degrees
        // about X.
        sp.transform.position = target.position + (Vector3.forward * (-100f));
        sp.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        // For a target named "Tile_3" the effect is named "FX-Tile_3".
        sp.name = "FX-" + target.name;
        listSpawnedFX.Add(sp.gameObject);
    }

    /// <summary>
    /// Null entries are skipped, and the list is cleared even when some entries could not be
    /// despawned.
    /// </summary>
    void DespanwFX()
    {
        for (int i = 0; i < listSpawnedFX.Count; i++)
        {
            if (listSpawnedFX[i] != null)
            {
                if (pool != null)
                {
                    pool.Despawn(listSpawnedFX[i].transform);
                }
            }
        }
        listSpawnedFX.Clear();
    }

    /// <summary>
    /// True only for the tile and pogostic modes.
    /// </summary>
    public bool IsGoalHintTargetMode()
    {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            return true;
        }
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
        {
            return true;
        }
        return false;
    }

    bool HintConditionCheck()
    {
        // The limit is inclusive: a move count equal to GOALHINT_MOVE_COUNT still allows a hint.
        if (Singleton<MoveManager>.Instance.moveCount > GameGlobalData.GOALHINT_MOVE_COUNT)
        {
            return false;
        }

        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            return HintConditionForTileMode();
        }
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
        {
            return HintConditinoForPathFindMode();
        }
        return false;
    }

    /// <summary>
    /// The layout of colCount depends on the paper goals. When both paper counts are above zero,
    /// entries 0 and 1 are tiles and other goals start at index 2; otherwise only entry 0 is tiles
    /// and other goals start at 1. Example: colCount {3,2,1,4} with both papers and two collect
    /// objects gives tileCount 5 and goalObjectCount 1+4=5. Each limit is checked with "greater
    /// than".
    /// </summary>
    bool HintConditionForTileMode()
    {
        int tileCount = 0;
        int otherMaxCount = 0;
        if (Singleton<GoalManager>.Instance.whitePaperCount > 0 && Singleton<GoalManager>.Instance.colorPaperCount > 0)
        {
            tileCount = Singleton<GoalManager>.Instance.colCount[0] + Singleton<GoalManager>.Instance.colCount[1];
            otherMaxCount = 2;
        }
        else
        {
            tileCount = Singleton<GoalManager>.Instance.colCount[0];
            otherMaxCount = 1;
        }

        if (tileCount > GameGlobalData.GOALHINT_TILE_COUNT)
        {
            return false;
        }

        List<CollectObject> listCollectObjects = new List<CollectObject>();
        // GoalManager fills the list; only its length is used, to count the goal entries after the
        // tile entries.
        Singleton<GoalManager>.Instance.TryToGetCollectList(ref listCollectObjects);

        int goalObjectCount = 0;
        for (int i = 0; i < listCollectObjects.Count; i++)
        {
            goalObjectCount += Singleton<GoalManager>.Instance.colCount[otherMaxCount + i];
        }
        if (goalObjectCount > GameGlobalData.GOALHINT_OTHERS_COUNT)
        {
            return false;
        }
        return true;
    }

    bool HintConditinoForPathFindMode()
    {
        int tileCount = GameUtils.GetTileCountOnThePath();
        // -1 is the no-path result and turns the hint off.
        if (tileCount == -1)
        {
            return false;
        }
        if (tileCount > GameGlobalData.GOALHINT_TILE_COUNT)
        {
            return false;
        }
        return true;
    }

    public void Initialize()
    {
        // ObserveEveryValueChanged checks the value each frame and emits when it changes. AddTo
        // ends the subscription when this gameObject is destroyed. Each call adds another
        // subscription.
        Singleton<TimelineManager>.Instance.currentEventTypeRxProp.ObserveEveryValueChanged (x => x.Value)
                .Subscribe(OnTileLineChange)
                .AddTo(this.gameObject);
    }

    /// <summary>
    /// Any mode other than GAME_TILE uses the path-find selection.
    /// </summary>
    TileObject[] FindAllTiles()
    {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            return FindTileForTileMode();
        }
        else
        {
            return FindTileForPathFindMode();
        }
    }

    TileObject[] FindTileForTileMode()
    {
        List<TileObject> TileArray = new List<TileObject>();

        // Scans rows 0 to maxPositionY inclusive across a fixed five columns; empty cells return
        // null and are skipped.
        for (int k = 0; k < Singleton<CreateManager>.Instance.maxPositionY + 1; k++)
        {
            for (int i = 0; i < 5; i++)
            {
                TileObject data = Singleton<CreateManager>.Instance.SelectTileData(i, k);
                if (data != null)
                {
                    // Sand tiles of both the plain and the Pogo colour families count as hint
                    // targets.
                    if (data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv2
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv3
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_Lv4
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_RED_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_ORANGE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_YELLOW_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_GREEN_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_BLUE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_PURPLE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Sand_Tile_PINK_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_RED_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_ORANGE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_YELLOW_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_GREEN_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_BLUE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_PURPLE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_PINK_Lv1
                       )
                    {
                        TileArray.Add(data);
                    }
                }
            }
        }
        return TileArray.ToArray();
    }

    TileObject[] FindTileForPathFindMode()
    {
        List<TileObject> TileArray = new List<TileObject>();

        for (int k = 0; k < Singleton<CreateManager>.Instance.maxPositionY + 1; k++)
        {
            for (int i = 0; i < 5; i++)
            {
                TileObject data = Singleton<CreateManager>.Instance.SelectTileData(i, k);
                if (data != null)
                {
                    // Only Pogo sand tiles count here, including the level1 and level2 variants.
                    if (data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_RED_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_ORANGE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_YELLOW_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_GREEN_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_BLUE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_PURPLE_Lv1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_level1
                        || data.tileObjectAttribute.tileType == TileObjectDefine.TileType.Pogo_Tile_Sand_level2
                    )
                    {
                        TileArray.Add(data);
                    }
                }
            }
        }
        return TileArray.ToArray();
    }

    void ShowHint()
    {
        // The state is set first so that a user action arriving while effects spawn is treated as
        // finishing the hint.
        state = State.SHOW_HINT;
        if( Singleton<HintManager>.Instance != null)
        {
            Singleton<HintManager>.Instance.SetGoalHintShow(true);
        }
        
        TileObject[] TileArray = FindAllTiles();
        for(int i = 0; i < TileArray.Length; i++)
        {
            // Every matching tile on the board gets its own effect.
            SpawnHintFX(TileArray[i].transform);
        }
    }

    void OnShowHintFinished()
    {
        if (Singleton<HintManager>.Instance != null)
        {
            Singleton<HintManager>.Instance.SetGoalHintShow(false);
        }
        DespanwFX();
        
        // Starts a new countdown at once if input is still ready, so the hint can come back after
        // another idle wait.
        if (Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value == TimelineManager.EventType.ReadyInput)
        {
            StartTimer();
        }
        else
        {
            state = State.READY;
        }
    }

    /// <summary>
    /// Behaves exactly like StopHint; both use the state-dependent handling of OnUserAction.
    /// </summary>
    public void ResetHint()
    {
        OnUserAction();
    }

    public void StopHint()
    {
        OnUserAction();
    }

    #endregion
}

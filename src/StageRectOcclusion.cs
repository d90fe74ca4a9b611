/*
 * Drives a vertical stage map inside a DynamicScrollRect. Content y maps to a 1-based stage number
 * at 2048 units per stage. Content is either set directly (Init, JumpToStage) or glided toward
 * _lerpTarget by a per-frame subscription that Init creates. Init must run first, because it
 * fetches the _scrollRect that every other method reads. Dragging cancels any glide, and the end
 * of a drag re-reads CurrentStage from the position. Each frame and on each drag event, the active
 * Stage child whose currentStageNumber matches the position gets its Welrolin effect, while the
 * rest have theirs destroyed.
 */
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StageRectOcclusion : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public bool InitByUser;

	private List<RectTransform> items = new List<RectTransform>();

	private DynamicScrollRect _scrollRect;

	private Vector3 _lerpTarget = Vector3.zero;

	private Vector3 _startPosition = Vector3.zero;

	/// <summary>
	/// Not assigned in this class, so it stays 0 and stage 1 sits at content y 0.
	/// </summary>
	private float _scrollStartPosition;

	/// <summary>
	/// Spacing between consecutive stages; positions round to the nearest multiple of it.
	/// </summary>
	private float _stageMinHeight = 2048f;

	private float _stageHeight = 2048f;

	private bool _lerp;

	private float lerpTime;

	public int CurrentStage;

	public float transitionSpeed = 7.5f;

	public static int MaxContentSize = 4;	

	/// <summary>
	/// Extra downward shift for the stage equal to GameGlobalData.VisibleMaxStage.
	/// </summary>
	private readonly float CHAMP_LEAGUE_MOVE_TO_STAGE_FACTOR = 352f;

	/// <summary>
	/// The row is (stage-1)%5, so the pattern repeats every five stages. The column is the level
	/// ball index minus 1 (1..4), and the entry is the y shift added for that level group.
	/// </summary>
	private int[,] StageOffSetLevelY = new int[,] {
		{-281, -621, -993, -1369},
		{-315, -612, -917, -1265},
		{-286, -686, -949, -1254},
		{-260, -560, -956, -1304},
		{-100, -454, -812, -1172},
	};

	private void Awake()
	{
		if (InitByUser)
		{
			return;
		}
	}

	public void Init(int level)
	{
		if (GetComponent<ScrollRect>() != null)
		{
			_scrollRect = GetComponent<DynamicScrollRect>();
			for (int i = 0; i < _scrollRect.content.transform.childCount; i++)
			{
				items.Add(_scrollRect.content.transform.GetChild(i).GetComponent<RectTransform>());
			}
			_scrollRect.content.anchoredPosition = GetPositionFromStage(Singleton<StageManager>.Instance.UserCurrentStage);
			CurrentStage = GetStageFromPosition(_scrollRect.content.anchoredPosition);

			// Levels run 15 per stage in groups of three. Level 20 gives (19%15)/3 = 1, so column
			// 0 of the row applies; index 0 (the first three levels of a stage) adds no shift.
			int ballIdx = (level-1) % 15 / 3;

			if (ballIdx > 0)
			{
				_scrollRect.content.anchoredPosition = new Vector2(_scrollRect.content.anchoredPosition.x, _scrollRect.content.anchoredPosition.y + StageOffSetLevelY[(CurrentStage - 1) % 5, ballIdx - 1]);
			}

			if (CurrentStage == GameGlobalData.VisibleMaxStage)
			{
				_scrollRect.content.anchoredPosition =
					new Vector2(_scrollRect.content.anchoredPosition.x,
						_scrollRect.content.anchoredPosition.y - 202 - 150);
			}

			// The full effect plays and the flag is set only while isShowWelrolinFX is false;
			// later calls show the idle variant instead.
			if (GetCurrentStage() != null)
			{
				if (!GameGlobalData.isShowWelrolinFX)
				{
					GameGlobalData.isShowWelrolinFX = true;
					GetCurrentStage().ShowWelrolinFX(0);
				}
				else
				{
					GetCurrentStage().ShowWelrolinIdle(0);
				}
			}

			// Runs every frame until _scrollRect is destroyed, which disposes it through AddTo.
			// Calling Init again would add a second subscription and append the children to items
			// again.
			Observable.EveryUpdate().Subscribe(position =>
			{
				lerpTime = 0f;
				CheckWelrolinFX();
				if(_lerp)
				{
					lerpTime += Time.unscaledDeltaTime * transitionSpeed;
					lerpTime = Mathf.Min(lerpTime, 1f);
					_scrollRect.content.anchoredPosition = Vector3.Lerp(_scrollRect.content.anchoredPosition, _lerpTarget, lerpTime);
					

					// Because lerpTime restarts each frame, this snap fires when one frame's
					// step reaches 0.9 (a frame of about 0.12 s at 7.5) or once the y gap drops
					// under 3 units; a drag also ends the glide.
					if(lerpTime >= 0.9f || Mathf.Abs(_scrollRect.content.anchoredPosition.y - _lerpTarget.y) < 3f)
					{
						_scrollRect.content.anchoredPosition = _lerpTarget;
						_lerp = false;
						lerpTime = 0f;
						if (GetCurrentStage() != null)
							GetCurrentStage().Refresh();
						
					}

					// The callback fires once on reaching the target and is then cleared. If a
					// drag stops the glide first, it stays pending until a later glide arrives.
					if(OnMoveToLevelFinished != null)
					{
						if(Mathf.Abs(_scrollRect.content.anchoredPosition.y - _lerpTarget.y) < 3f)
						{
							OnMoveToLevelFinished();
							OnMoveToLevelFinished = null;
						}
					}
				}

			}).AddTo(_scrollRect);
		}
		else
		{
			Debug.LogError("UI_ScrollRectOcclusion => No ScrollRect component found");
		}
	}

    public int GetStageFromPosition(Vector3 pos)
    {
        // Rounds to the nearest stage. For example, y = -3000 gives -1.46, which rounds to -1, so
        // stage 2; y = -4096 gives stage 3.
        int stage = -(int)(Mathf.Round((pos.y - _scrollStartPosition) / _stageMinHeight)) + 1;
        
        return stage;
    }

    public Vector3 GetPositionFromStage(int stage)
    {
        // Also overwrites the shared _stageHeight field. Stage 3 yields -4096, the max visible
        // stage is shifted a further 352 down, and x is kept from the current content.
        _stageHeight = -_stageMinHeight * (stage - 1);
        if (stage == GameGlobalData.VisibleMaxStage)
        {
            _stageHeight -= CHAMP_LEAGUE_MOVE_TO_STAGE_FACTOR;
        }
        return new Vector3(_scrollRect.content.anchoredPosition.x, _stageHeight + _scrollStartPosition, 0);
    }

    public void ScrollToClosestStage()
    {
        _lerp = true;
        // Re-derives the stage from where the content now sits, so the glide settles on the
        // nearest stage position.
        CurrentStage = GetStageFromPosition(_scrollRect.content.anchoredPosition);
        _lerpTarget = GetPositionFromStage(CurrentStage);
    }

    public void ScrollToStage(int stage)
    {
		Debug.Log("ccc1");
		// Out-of-range stages, including 0 and negatives, are ignored and no glide starts.
		if (stage <= GameGlobalData.VisibleMaxStage && stage > 0)
        {
			Debug.Log("ccc");
			_lerp = true;
            CurrentStage = stage;
            Vector3 pos = GetPositionFromStage(CurrentStage);

            if (stage == GameGlobalData.VisibleMaxStage)
            {
                pos.y -= CHAMP_LEAGUE_MOVE_TO_STAGE_FACTOR;
            }
            _lerpTarget = pos;
        }
    }

    public void JumpToStage(int stage, bool isHome)
    {
        // Sets the position at once without a glide and leaves _lerp untouched, so an active glide
        // keeps heading to its old target.
        if (stage <= GameGlobalData.VisibleMaxStage && stage > 0)
        {
            _scrollRect.content.anchoredPosition = GetPositionFromStage(stage);
            CurrentStage = stage;
        }


        //게임내에서는 각각 level마다 별볼일 위치를 가지고 있어도 되지만
        //홈에서는 레벨별로 위치 지정해주기
        int calStage = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;

        // calStage is the stage that holds the user's level: level 31 gives 30/15+1 = 3. The
        // level-group shift applies only when jumping home to that stage.
        if (calStage == stage)
		{
            if (isHome)
            {
				int ballIdx = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) % 15 / 3;
				if (ballIdx > 0)
				{
                    _scrollRect.content.anchoredPosition = new Vector2(_scrollRect.content.anchoredPosition.x, _scrollRect.content.anchoredPosition.y + StageOffSetLevelY[(CurrentStage - 1) % 5, ballIdx - 1]);
                }
            }
        }
	}

    public void OnDrag(PointerEventData eventData)
    {
        // Any drag cancels the glide. A pending moveToLevelBall callback is not run here.
        StopLerp();
        CheckWelrolinFX();
    }

    public void StopLerp()
    {
        _lerp = false;
    }

    private Vector2 dragStartPosition = Vector2.zero;

	[HideInInspector]
	public int fastSwipeThreshold = 100;

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragStartPosition = eventData.position;
        _startPosition = _scrollRect.content.anchoredPosition;
        CheckWelrolinFX();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Rounds the released position to a stage number but does not glide there.
        CurrentStage = GetStageFromPosition(_scrollRect.content.anchoredPosition);
        CheckWelrolinFX();
    }

    public Stage GetCurrentStage()
    {
        Stage result = null;
        // Only active Stage children are searched. The first whose number matches the position
        // wins, and the result is null if none does.
        Stage[] stages = _scrollRect.content.GetComponentsInChildren<Stage>(false);
        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].currentStageNumber.Equals(GetStageFromPosition(_scrollRect.content.anchoredPosition)))
            {
                result = stages[i];
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Called every frame from Init's loop and on each drag event, so the effect follows whichever
    /// stage is under the current position.
    /// </summary>
    private void CheckWelrolinFX()
    {
        Stage[] stages = _scrollRect.content.GetComponentsInChildren<Stage>(false);
        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].currentStageNumber.Equals(GetStageFromPosition(_scrollRect.content.anchoredPosition)))
            {
                stages[i].ShowWelrolinFX(0);
            }
            else
            {
                stages[i].DestroyWelrolinFX();
            }
        }
    }

    public void InitWelrolinFX()
    {
        Stage[] stages = _scrollRect.content.GetComponentsInChildren<Stage>(false);
        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].currentStageNumber.Equals(GetStageFromPosition(_scrollRect.content.anchoredPosition)))
            {
                // Destroying before showing restarts the effect on the current stage instead of
                // keeping an existing one.
                stages[i].DestroyWelrolinFX();
                stages[i].ShowWelrolinFX(0);
            }
            else
            {
                stages[i].DestroyWelrolinFX();
            }
        }
    }

    public void DestoyWelrolinAllFX()
    {
        Stage[] stages = _scrollRect.content.GetComponentsInChildren<Stage>(false);
        foreach (var stage in stages)
        {
            stage.DestroyWelrolinFX();
        }
    }

    public void ShowWelrolinIdleFX()
    {
        // Runs before the idle effect is shown on the current stage.
        Singleton<StageManager>.Instance.CheckMyCostumeType();

        Stage[] stages = _scrollRect.content.GetComponentsInChildren<Stage>(false);
        for (int i = 0; i < stages.Length; i++)
        {
            if (stages[i].currentStageNumber.Equals(GetStageFromPosition(_scrollRect.content.anchoredPosition)))
            {
                stages[i].DestroyWelrolinFX();
                stages[i].ShowWelrolinIdle(0);
            }
            else
            {
                stages[i].DestroyWelrolinFX();
            }
        }
    }


    //레벨볼로 이동하기.
    private System.Action OnMoveToLevelFinished;
    private readonly float STAGE_HALF_HEIGHT = 512;
    private readonly float LEVELBALL_PARENT_SCALE = 1.2f;

    [SerializeField]
    private RectTransform rectCanvas;

    public void moveToLevelBall(int level, System.Action OnMovFinished)
    {
        // Fallback height used when rectCanvas is not assigned.
        float canvasHeigt = 1334;
        if (rectCanvas != null)
        {
            Vector2 vec2 = rectCanvas.sizeDelta;
            canvasHeigt = vec2.y;
        }

        Transform trLevelBall = Singleton<StageManager>.Instance.FindLevelball(level);
        if (trLevelBall == null)
        {
            // A missing ball ends the call at once by invoking the callback, with no glide.
            OnMovFinished();
            return;
        }

        Transform trTop = GetLevelBallParentStage(trLevelBall);
        if (trTop == null)
        {
            // Same early finish when the ball has no grandparent to treat as its stage.
            OnMovFinished();
            return;
        }

        float moveToY = 0;

        float trTopPos_y = trTop.localPosition.y;
        float trLevelBallPos_y = trLevelBall.localPosition.y;

        // Centers the ball: its y is scaled by 1.2 and offset by half a stage (512) from its
        // grandparent's y, then half the canvas height is subtracted. With parent y 1000, ball y
        // 200 and canvas 1334, the sum is 1000 + 512 + 240 - 667 = 1085, so the target is y -1085.
        moveToY = -(trTopPos_y + (STAGE_HALF_HEIGHT + (trLevelBallPos_y * LEVELBALL_PARENT_SCALE)) - (canvasHeigt * 0.5f));

        RectTransform content = GetComponent<DynamicScrollRectVerticalReverse>().content;

        OnMoveToLevelFinished = OnMovFinished;

        _lerp = true;
        // The target x is 0 rather than the current x, and CurrentStage is not updated here.
        _lerpTarget = new Vector3(0, moveToY, 0);
    }

    private Transform GetLevelBallParentStage(Transform trLevelBall)
    {
        if (trLevelBall == null)
            return null;

        if (trLevelBall.parent == null)
            return null;

        // The ball's grandparent is taken as its stage; the result is null if the ball has no
        // parent.
        return trLevelBall.parent.parent;
    }
}

using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Finds the moves the board offers and, when the player waits in ReadyInput, shows one: the blocks
/// it would match dance and the block to move slides toward its target.
/// </summary>
public class HintManager : Singleton<HintManager>
{
	protected HintManager() { }

	public float hintWaitTime = 5f;

	static readonly ObjectUtils.PositionType[] forward = { ObjectUtils.PositionType.Down, ObjectUtils.PositionType.RightDown, ObjectUtils.PositionType.RightTop };

	bool isGoalHintShow;
	HintList currentHint;
	Coroutine coroutineWait;

	void Start()
	{
		Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Subscribe(OnTimeline).AddTo(gameObject);
	}

	void OnTimeline(TimelineManager.EventType eventType)
	{
		if (eventType == TimelineManager.EventType.ReadyInput)
		{
			StartHintTimer();
		}
		else
		{
			StopHint();
		}
	}

	/// <summary>
	/// The idle wait starts over.
	/// </summary>
	public void StartHintTimer()
	{
		StopHint();
		coroutineWait = StartCoroutine(WaitAndShow());
	}

	IEnumerator WaitAndShow()
	{
		yield return new WaitForSeconds(hintWaitTime);
		coroutineWait = null;
		ShowHint();
	}

	/// <summary>
	/// Shows a move now, unless hints are off, a goal hint or a tutorial is on screen.
	/// </summary>
	public void ShowHint()
	{
		if (!GameGlobalData.isHint || isGoalHintShow || GameGlobalData.isTutorial || currentHint != null)
		{
			return;
		}
		currentHint = FindHint();
		if (currentHint != null)
		{
			currentHint.ShowHintMotion(false);
		}
	}

	public void StopHint()
	{
		if (coroutineWait != null)
		{
			StopCoroutine(coroutineWait);
			coroutineWait = null;
		}
		if (currentHint != null)
		{
			currentHint.StopHintMotion();
			currentHint = null;
		}
	}

	/// <summary>
	/// While the goal hint is on screen the move hint keeps away.
	/// </summary>
	public void SetGoalHintShow(bool isShow)
	{
		isGoalHintShow = isShow;
		if (isShow && currentHint != null)
		{
			currentHint.StopHintMotion();
			currentHint = null;
		}
	}

	/// <summary>
	/// The first move found on the board, or null when there is none: a swap that makes a match,
	/// or two special blocks, or a Rainbow, swapped together.
	/// </summary>
	public HintList FindHint()
	{
		CreateManager board = Singleton<CreateManager>.Instance;
		foreach (DataPos cell in board.GetAllCells())
		{
			HexaObject moveBlock = board.SelectBlockData(cell);
			if (moveBlock == null || !moveBlock.hexaObjectAttribute.isSwappable)
			{
				continue;
			}
			foreach (ObjectUtils.PositionType direction in forward)
			{
				DataPos pos = ObjectUtils.Instance.GetPositionType(cell.x, cell.y, direction);
				HexaObject target = board.SelectBlockData(pos);
				if (target == null || !target.hexaObjectAttribute.isSwappable || Singleton<GameManager>.Instance.IsFenced(cell.x, cell.y, direction))
				{
					continue;
				}
				List<HexaObject> blocks = new List<HexaObject>();
				if (!Singleton<GameManager>.Instance.IsSpecialSwap(moveBlock, target))
				{
					board.SwapBlocks(moveBlock, target, false);
					blocks = Singleton<MatchManager>.Instance.GetMatchAt(cell.x, cell.y);
					blocks.AddRange(Singleton<MatchManager>.Instance.GetMatchAt(pos.x, pos.y));
					board.SwapBlocks(moveBlock, target, false);
					if (blocks.Count == 0)
					{
						continue;
					}
				}
				HintList hint = new HintList { moveBlock = moveBlock, targetBlock = target, swipeDirection = direction };
				foreach (HexaObject block in blocks)
				{
					if (!hint.hintAbleList.Contains(block))
					{
						hint.setHintAbleBlock(block);
					}
				}
				hint.color = blocks.Count > 0 ? blocks[0].hexaObjectAttribute.colorType : HexaObjectDefine.ColorType.None;
				return hint;
			}
		}
		return null;
	}
}

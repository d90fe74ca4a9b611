/*
 * Shows a move hint on the board and clears it again. A caller fills hintAbleList through
 * setHintAbleBlock and sets moveBlock, targetBlock, swipeDirection and color before calling
 * ShowHintMotion. That call makes the blocks play their hint motion and, when forced, marks them
 * and their tiles as tutorial objects. It then starts or restarts one looping move tween, held in
 * tr1, that nudges a block along the swipe direction. StopHintMotion pauses and drops that tween
 * and undoes the motion and tutorial marking on every block and tile involved.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HintList
{
    public List<HexaObject> hintAbleList;
    public HexaObject moveBlock;
    public HexaObject targetBlock;
    public ObjectUtils.PositionType swipeDirection;

    public bool isFly;
    public bool isRocket;
    public bool isTNT;
    public bool isUFO;
    public bool isTurtle;
    public bool isSpecialSpcial;

    /// <summary>
    /// Compared against the move and target blocks' colors in ShowHintMotion; a block whose color
    /// equals it gets the looping tween instead of its own hint motion. Starts as None.
    /// </summary>
    public HexaObjectDefine.ColorType color;
    /// <summary>
    /// tr1 is the single looping move tween: ShowHintMotion restarts it when present, and
    /// StopHintMotion pauses and clears it so the next call builds a fresh one through MoveLoop.
    /// </summary>
    private Sequence tr1, tr2;

    public HintList()
    {
        hintAbleList = new List<HexaObject>();
        color = HexaObjectDefine.ColorType.None;
    }


    public void setHintAbleBlock(HexaObject block)
    {
        hintAbleList.Add(block);
    }

    public void ShowHintMotion(bool isForce)
    {
        bool showCombination = false;
            // More than two blocks counts as a combination hint. The move and target blocks are
            // taken out first so the loop below animates only the other blocks, and each of those
            // two is then handled by its color.
            if (hintAbleList.Count > 2)
            {
                showCombination = true;

                //일단 닉네임과 복합블록일경우 일반퍼즐은 춤안추게함
                if (hintAbleList.Contains(moveBlock))
                {
                    hintAbleList.Remove(moveBlock);
                }

                if (hintAbleList.Contains(targetBlock))
                {
                    hintAbleList.Remove(targetBlock);
                }

                for (int i = 0; i < hintAbleList.Count; ++i)
                {
                    hintAbleList[i].ShowHintMotion();
                }

                // A block of a different color plays its own hint motion; a matching one has its
                // motion stopped because it is the one moved by the tween further down.
                if (moveBlock.hexaObjectAttribute.colorType != color)
                {
                    moveBlock.ShowHintMotion();
                }
                else
                {
                    moveBlock.StopHintMotion();
                }

                if (targetBlock.hexaObjectAttribute.colorType != color)
                {
                    targetBlock.ShowHintMotion();
                }
                else
                {
                    targetBlock.StopHintMotion();
                }

                // Both are appended back whether or not the list held them before, so from here on
                // the list contains them and later passes over the list include them.
                hintAbleList.Add(targetBlock);
                hintAbleList.Add(moveBlock);
            }
            else
            {
                for (int i = 0; i < hintAbleList.Count; ++i) {
                    hintAbleList[i].ShowHintMotion();
                }
            }

        // Forced hints turn on the input blocker and mark every hinted block and the tile under it
        // as tutorial objects; a block whose coordinates have no tile is skipped for the tile
        // step.
        if (isForce)
        {
            Singleton<DestroyManager>.Instance.BlockBlocker.SetActive(true);

            for (int i = 0; i < hintAbleList.Count; ++i)
            {
                hintAbleList[i].SetTutorialBlock();

                TileObject hintTile = CreateManager.Instance.SelectTileData(hintAbleList[i].hexaObjectAttribute.x, hintAbleList[i].hexaObjectAttribute.y);
                if (hintTile != null)
                    hintTile.SetTutorialTile();
            }
            if (moveBlock != null)
            {
                moveBlock.SetTutorialBlock();

                TileObject hintTile = CreateManager.Instance.SelectTileData(moveBlock.hexaObjectAttribute.x, moveBlock.hexaObjectAttribute.y);
                if (hintTile != null)
                    hintTile.SetTutorialTile();
            }
            if (targetBlock != null)
            {
                targetBlock.SetTutorialBlock();

                TileObject hintTile = CreateManager.Instance.SelectTileData(targetBlock.hexaObjectAttribute.x, targetBlock.hexaObjectAttribute.y);
                if (hintTile != null)
                    hintTile.SetTutorialTile();
            }
        }


        // Nudge offset of r in each axis, chosen from the swipe direction. For LeftTop, dx = -0.1
        // and dy = 0.1; a direction outside these six leaves both at 0, so the tween does not
        // move.
        float dx = 0;
        float dy = 0;
        float r = 0.1f;
        float durationtime = 0.5f;

        if (swipeDirection == ObjectUtils.PositionType.Top)
        {
            dx = 0;
            dy = r;
        }
        else if (swipeDirection == ObjectUtils.PositionType.LeftTop)
        {
            dx = -r;
            dy = r;
        }
        else if (swipeDirection == ObjectUtils.PositionType.LeftDown)
        {
            dx = -r;
            dy = -r;
        }
        else if (swipeDirection == ObjectUtils.PositionType.Down)
        {
            dx = 0;
            dy = -r;
        }
        else if (swipeDirection == ObjectUtils.PositionType.RightDown)
        {
            dx = r;
            dy = -r;
        }
        else if (swipeDirection == ObjectUtils.PositionType.RightTop)
        {
            dx = r;
            dy = r;
        }

        // Only blocks matching the hint color are nudged, and the target moves the opposite way
        // (-dx, -dy). Because tr1 holds one sequence, when both match, the target branch restarts
        // the move block's tween rather than creating its own.
        if (showCombination)
        {
            if (moveBlock.hexaObjectAttribute.colorType == color)
            {
                if (tr1 != null)
                {
                    tr1.Restart(true);
                }
                else
                {
                    tr1 = Singleton<TweenManager>.Instance.MoveLoop(moveBlock.transform, dx, dy, durationtime);
                }
            }

            if (targetBlock.hexaObjectAttribute.colorType == color)
            {
                if (tr1 != null)
                {

                    tr1.Restart(true);

                }
                else
                {

                    tr1 = Singleton<TweenManager>.Instance.MoveLoop(targetBlock.transform, -dx, -dy, durationtime);
                }

            }
        }
        else
        {
            // Plain hints nudge only moveBlock along the swipe direction.
            if (tr1 != null)
            {
                tr1.Restart(true);
            }
            else
            {
                tr1 = Singleton<TweenManager>.Instance.MoveLoop(moveBlock.transform, dx, dy, durationtime);
            }
        }
    }

    /// <summary>
    /// Pauses the tween only while it is playing, then drops it. Each listed block, then the target
    /// and move blocks, has its motion stopped and tutorial look reset, and the same is done for
    /// the tile under each one.
    /// </summary>
    public void StopHintMotion()
    {
        if (tr1 != null && tr1.IsPlaying())
        {
            tr1.Pause();
        }

        tr1 = null;

        for (int i = 0; i < hintAbleList.Count; ++i)
        {
            hintAbleList[i].StopHintMotion();
            hintAbleList[i].SetTutorialBlockInit();

            TileObject hintTile = CreateManager.Instance.SelectTileData(hintAbleList[i].hexaObjectAttribute.x, hintAbleList[i].hexaObjectAttribute.y);
            if (hintTile != null)
                hintTile.initTutorialTile();
        }

        if (targetBlock != null)
        {
            targetBlock.StopHintMotion();
            targetBlock.SetTutorialBlockInit();

            TileObject hintTile = CreateManager.Instance.SelectTileData(targetBlock.hexaObjectAttribute.x, targetBlock.hexaObjectAttribute.y);
            if (hintTile != null)
                hintTile.initTutorialTile();
        }

        if (moveBlock != null)
        {
            moveBlock.StopHintMotion();
            moveBlock.SetTutorialBlockInit();

            TileObject hintTile = CreateManager.Instance.SelectTileData(moveBlock.hexaObjectAttribute.x, moveBlock.hexaObjectAttribute.y);
            if (hintTile != null)
                hintTile.initTutorialTile();
        }
    }
}

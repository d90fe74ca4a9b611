/*
 * Finds five-block patterns of one colour around a given hex cell. When a pattern is found, it
 * merges the blocks into the shared match list and records a Star special block to create at that
 * cell. Each CheckMatchYType method reads the board through CreateManager.SelectBlockData and
 * moves between cells with ObjectUtils.GetPositionType. The 3_x variants walk a run of three and
 * then fork from its far end; the 2_x variants centre the start in a run of three and add optional
 * pairs at each end; the 1_x variants test four fixed neighbours at once. All variants share the
 * ref resultType slot, so once one fills it every later call returns early, and the caller's call
 * order decides which shape is reported.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public partial class MatchManager : Singleton<MatchManager>
{
    /// <summary>
    /// Tests a Y shape made of the start block, the blocks Down and Downx2 from it, and the
    /// LeftDown and RightDown neighbours of the Downx2 block. Every one of the four other cells
    /// must hold a removable block of the start colour. Any miss returns with mainMatchList,
    /// resultType and allMatched untouched. Example: start cell S has colour C, Down and Downx2 are
    /// C, and both lower diagonals of Downx2 are C; that collects 1 + 2 + 2 = 5 blocks and records
    /// a C Star at S.
    /// </summary>
    private void CheckMatchYType_3_4(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // A special match was already found for this slot by an earlier check, so this one must
        // neither overwrite it nor add blocks to mainMatchList.
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        // The start block fixes the colour all other cells are compared against. If the cell is
        // empty, the method falls through to the count test with an empty list, which fails, so
        // nothing changes.
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType criteriaType = HexaObjectDefine.ColorType.None;

        if (criteriaBlock != null)
        {
            criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            // Blocks with no colour and existing Star blocks cannot seed a new Star pattern, so
            // the check ends before any neighbour is read.
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            // The start block goes in first, so sourceBlocks always begins with the block at the
            // special match's own position.
            matchedList.Add(criteriaBlock);

            // Both stem positions are fetched before any block lookup. If GetPositionType gives
            // null for either, the shape cannot fit here and the method returns.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);

            if (nextPos != null && nextPos2 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                // Each neighbour needs a block that is removable and exactly the start colour. The
                // start block itself was only checked for colour, not for isRemoveAble.
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);
                    // The fork is measured from block2's own stored coordinates, not from the
                    // start cell, so the branches hang off the far end of the three-block stem.
                    DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
                    DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
                    
                    if (nextPos3 != null && nextPos4 != null)
                    {
                        HexaObject block3 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                        HexaObject block4 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);
                        // Both branches must match; one matching branch is not enough for this
                        // shape, and the method returns without touching shared state.
                        if (block3 != null && block3.hexaObjectAttribute.isRemoveAble && criteriaType == block3.hexaObjectAttribute.colorType &&
                            block4 != null && block4.hexaObjectAttribute.isRemoveAble && criteriaType == block4.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(block3);
                            matchedList.Add(block4);
                        }
                        else 
                        {
                            matchedList = null;
                            return;
                        }
                    }
                    else return;
                }
                else 
                {
                    matchedList = null;
                    return;
                }
            }
            else return;
        }

        // Reaching here with the full shape gives exactly five blocks: the start, two stem blocks
        // and two branches. The empty list left by a missing start block fails this test.
        if (matchedList.Count >= 5)
        {
            for (int i = 0; i < matchedList.Count; i++)
            {
                // Blocks already gathered by other checks are skipped, so the shared list holds
                // each block once; the Contains scan is linear in that list's length.
                if (mainMatchList.Contains(matchedList[i]) == false)
                    mainMatchList.Add(matchedList[i]);
            }

            // Records on the manager that a match was found, regardless of whether any of the five
            // blocks were new to mainMatchList.
            allMatched = true;

            //Create Special Match
            resultType = new Data_SpecialMatch();
            // sourceBlocks gets a fresh list holding all five blocks in discovery order, including
            // any that mainMatchList already held.
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchedList);
            // The special block is placed at the start cell, which for this shape is the end of
            // the stem away from the fork.
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = criteriaType;
            // Each shape in this file yields a Star tagged with the start block's colour, so the
            // colour recorded here is the one every matched block shares.
            resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
        }
    }

    /// <summary>
    /// Same Y test as CheckMatchYType_3_4 along a different axis. The stem runs LeftDown and
    /// LeftDownx2 from the start, and the fork tests the LeftTop and Down neighbours of the
    /// LeftDownx2 block. Example: start colour C, LeftDown and LeftDownx2 are C, and that far block
    /// has C above-left and below; five blocks are collected and a C Star is recorded at the start
    /// cell.
    /// </summary>
    private void CheckMatchYType_3_5(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        // Returning here keeps the first recorded special match, which is what makes the caller's
        // call order decide the winner.
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType criteriaType = HexaObjectDefine.ColorType.None;

        if (criteriaBlock != null)
        {
            // criteriaType stays None when the start cell is empty, but that path never reaches
            // the assignment of specialMatchColorType, since an empty list fails the count test.
            criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // A null for either stem position makes the method return before any block lookup.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDownx2);

            if (nextPos != null && nextPos2 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                // Short-circuit evaluation means block1's null check guards its attribute reads,
                // and likewise for block2.
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);

                    // The fork directions differ from CheckMatchYType_3_4 because the stem here
                    // runs along the LeftDown axis; both are read from block2's coordinates.
                    DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
                    DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);

                    if (nextPos3 != null && nextPos4 != null)
                    {
                        HexaObject block3 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                        HexaObject block4 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);
                        // A mismatch on either fork cell ends the check, and the three stem blocks
                        // already collected are discarded with the local list.
                        if (block3 != null && block3.hexaObjectAttribute.isRemoveAble && criteriaType == block3.hexaObjectAttribute.colorType &&
                            block4 != null && block4.hexaObjectAttribute.isRemoveAble && criteriaType == block4.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(block3);
                            matchedList.Add(block4);
                        }
                        else
                        {
                            matchedList = null;
                            return;
                        }
                    }
                    else return;
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else return;
        }

        // This passes only for the full five, since every partial shape has already returned
        // above.
        if (matchedList.Count >= 5)
        {
            for (int i = 0; i < matchedList.Count; i++)
            {
                // Duplicates across overlapping shapes are filtered only in mainMatchList, not in
                // sourceBlocks.
                if (mainMatchList.Contains(matchedList[i]) == false)
                    mainMatchList.Add(matchedList[i]);
            }

            allMatched = true;

            //Create Special Match
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchedList);
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = criteriaType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
        }
    }

    /// <summary>
    /// Y test with the stem running LeftTop and LeftTopx2 from the start and the fork testing the
    /// Top and LeftDown neighbours of the LeftTopx2 block. Apart from the directions, it follows
    /// CheckMatchYType_3_4 step by step and has the same all-or-nothing rule for the four cells.
    /// </summary>
    private void CheckMatchYType_3_6(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType criteriaType = HexaObjectDefine.ColorType.None;

        if (criteriaBlock != null)
        {
            criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // Both positions come from the start cell's coordinates; only the fork uses block2's
            // coordinates.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTopx2);

            if (nextPos != null && nextPos2 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);

                    // Top and LeftDown are taken around the far stem block, so with the stem these
                    // give five distinct cells in the shape this check looks for.
                    DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
                    DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);

                    if (nextPos3 != null && nextPos4 != null)
                    {
                        HexaObject block3 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                        HexaObject block4 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);
                        // Both fork cells must hold removable blocks of colour criteriaType;
                        // otherwise the method returns before the count test.
                        if (block3 != null && block3.hexaObjectAttribute.isRemoveAble && criteriaType == block3.hexaObjectAttribute.colorType &&
                            block4 != null && block4.hexaObjectAttribute.isRemoveAble && criteriaType == block4.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(block3);
                            matchedList.Add(block4);
                        }
                        else
                        {
                            matchedList = null;
                            return;
                        }
                    }
                    else return;
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else return;
        }

        // An empty list from a missing start block also lands here and is rejected, because the
        // empty-cell path skips the neighbour tests.
        if (matchedList.Count >= 5)
        {
            for (int i = 0; i < matchedList.Count; i++)
            {
                if (mainMatchList.Contains(matchedList[i]) == false)
                    mainMatchList.Add(matchedList[i]);
            }

            // Set only on success; a failed shape leaves the flag as it was.
            allMatched = true; 

            //Create Special Match
            resultType = new Data_SpecialMatch();
            resultType.sourceBlocks = new List<HexaObject>();
            resultType.sourceBlocks.AddRange(matchedList);
            // posX and posY are the start cell, the tip of the stem opposite the fork.
            resultType.posX = data.x;
            resultType.posY = data.y;
            resultType.specialMatchColorType = criteriaType;
            resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
        }
    }

    /// <summary>
    /// Tests a shape centred on the start block. Its Top and Down neighbours must both match. Then
    /// the RightTop and LeftTop pair of the Top block, and the LeftDown and RightDown pair of the
    /// Down block, are each optional. Example: start colour C, Top and Down are C, and only the
    /// Down block's two lower diagonals are C; that gives 3 + 2 = 5 blocks and a C Star at the
    /// start cell. If both pairs match, seven blocks are taken.
    /// </summary>
    private void CheckMatchYType_2_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType criteriaType = HexaObjectDefine.ColorType.None;

        if (criteriaBlock != null)
        {
            criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // The stem runs through the start, so the start cell ends up in the middle of the
            // three.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);

            if (nextPos != null && nextPos2 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                // The stem pair is mandatory; a miss on either end clears the local list and
                // returns.
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);

                    // The upper pair hangs off block1. Unlike the 3_x checks, a failed pair here
                    // does not return; it just adds nothing.
                    DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
                    DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
                    
                    if (nextPos3 != null&& nextPos4 != null)
                    {
                        HexaObject nextBlock1 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                        HexaObject nextBlock2 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);
                        // Both cells of a pair must match for either to be added, so the list only
                        // ever grows by two at a time.
                        if (nextBlock1 != null && nextBlock1.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock1.hexaObjectAttribute.colorType &&
                            nextBlock2 != null && nextBlock2.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock2.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(nextBlock1);
                            matchedList.Add(nextBlock2);
                        }
                    }

                    // The lower pair is tested independently of the upper one, so either pair,
                    // both or neither may be added.
                    DataPos nextPos5 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);
                    DataPos nextPos6 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);
                    
                    if (nextPos5 != null && nextPos6 != null)
                    {
                        HexaObject nextBlock1 = CreateManager.Instance.SelectBlockData(nextPos5.x, nextPos5.y);
                        HexaObject nextBlock2 = CreateManager.Instance.SelectBlockData(nextPos6.x, nextPos6.y);
                        // Each pair's blocks are declared in their own block scope, so the names
                        // nextBlock1 and nextBlock2 are reused safely across the two pair tests.
                        if (nextBlock1 != null && nextBlock1.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock1.hexaObjectAttribute.colorType &&
                            nextBlock2 != null && nextBlock2.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock2.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(nextBlock1);
                            matchedList.Add(nextBlock2);
                        }
                    }
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else
            {
                // A null stem position also returns here, so only a full stem reaches the count
                // test.
                matchedList = null;
                return;
            }

            // Three blocks means neither pair matched and nothing is recorded; five or seven
            // passes. Unlike the 3_x checks, this test sits inside the start block's null check.
            if (matchedList.Count >= 5)
            {
                for (int i = 0; i < matchedList.Count; i++)
                {
                    if (mainMatchList.Contains(matchedList[i]) == false)
                        mainMatchList.Add(matchedList[i]);
                }

                allMatched = true;

                //Create Special Match
                resultType = new Data_SpecialMatch();
                // When both pairs match, all seven blocks go into sourceBlocks and mainMatchList.
                resultType.sourceBlocks = new List<HexaObject>();
                resultType.sourceBlocks.AddRange(matchedList);
                // The Star is placed at the middle of the stem, since that is where the start
                // block sits in this shape.
                resultType.posX = data.x;
                resultType.posY = data.y;
                resultType.specialMatchColorType = criteriaType;
                resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
            }
        }
    }

    /// <summary>
    /// Centred shape like CheckMatchYType_2_1, with the stem on the LeftTop/RightDown axis. Around
    /// the LeftTop block it tests the Top and LeftDown pair, and around the RightDown block the
    /// RightTop and Down pair. Each pair is optional, but at least one is needed to reach five.
    /// </summary>
    private void CheckMatchYType_2_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);
        HexaObjectDefine.ColorType criteriaType = HexaObjectDefine.ColorType.None;

        if (criteriaBlock != null)
        {
            criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // block1 is the LeftTop neighbour and block2 the RightDown neighbour; the pair tests
            // below depend on that assignment.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);

            if (nextPos != null && nextPos2 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);

                    // Pair cells are taken around block1's stored position, which lies at the
                    // LeftTop end of the stem.
                    DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
                    DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftDown);

                    if (nextPos3 != null && nextPos4 != null)
                    {
                        HexaObject nextBlock1 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                        HexaObject nextBlock2 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);
                        if (nextBlock1 != null && nextBlock1.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock1.hexaObjectAttribute.colorType &&
                            nextBlock2 != null && nextBlock2.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock2.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(nextBlock1);
                            matchedList.Add(nextBlock2);
                        }
                    }

                    // Pair cells are taken around block2 at the RightDown end, tested whether or
                    // not the first pair matched.
                    DataPos nextPos5 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.RightTop);
                    DataPos nextPos6 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);

                    if (nextPos5 != null && nextPos6 != null)
                    {
                        HexaObject nextBlock1 = CreateManager.Instance.SelectBlockData(nextPos5.x, nextPos5.y);
                        HexaObject nextBlock2 = CreateManager.Instance.SelectBlockData(nextPos6.x, nextPos6.y);
                        if (nextBlock1 != null && nextBlock1.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock1.hexaObjectAttribute.colorType &&
                            nextBlock2 != null && nextBlock2.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock2.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(nextBlock1);
                            matchedList.Add(nextBlock2);
                        }
                    }
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else
            {
                matchedList = null;
                return;
            }

            // Counts of 5 or 7 pass, and 3 fails, because blocks are only ever added in pairs
            // after the first three.
            if (matchedList.Count >= 5)
            {
                for (int i = 0; i < matchedList.Count; i++)
                {
                    if (mainMatchList.Contains(matchedList[i]) == false)
                        mainMatchList.Add(matchedList[i]);
                }

                // allMatched is set alongside resultType, and both stay unchanged when the count
                // is 3.
                allMatched = true;

                //Create Special Match
                resultType = new Data_SpecialMatch();
                resultType.sourceBlocks = new List<HexaObject>();
                resultType.sourceBlocks.AddRange(matchedList);
                // Position is the stem's middle cell, where the start block sits.
                resultType.posX = data.x;
                resultType.posY = data.y;
                resultType.specialMatchColorType = criteriaType;
                resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
            }
        }
    }

    /// <summary>
    /// Centred shape with the stem on the LeftDown/RightTop axis. Around the LeftDown block it
    /// tests the LeftTop and Down pair, and around the RightTop block the Top and RightDown pair.
    /// The rules are those of the other 2_x checks: the stem is required, each pair is optional,
    /// and five or seven blocks succeed.
    /// </summary>
    private void CheckMatchYType_2_3(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);

        if (criteriaBlock != null)
        {
            // criteriaType is scoped inside the null check here, which is possible because the
            // count test and result building sit inside that block too.
            HexaObjectDefine.ColorType criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // block1 will be the LeftDown neighbour and block2 the RightTop neighbour.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);

            if (nextPos != null && nextPos2 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);

                    // Pair cells are taken around block1's stored position, which lies at the
                    // LeftDown end of the stem.
                    DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y, ObjectUtils.PositionType.LeftTop);
                    DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(block1.hexaObjectAttribute.x, block1.hexaObjectAttribute.y, ObjectUtils.PositionType.Down);

                    if (nextPos3 != null && nextPos4 != null)
                    {
                        HexaObject nextBlock1 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                        HexaObject nextBlock2 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);
                        if (nextBlock1 != null && nextBlock1.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock1.hexaObjectAttribute.colorType &&
                            nextBlock2 != null && nextBlock2.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock2.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(nextBlock1);
                            matchedList.Add(nextBlock2);
                        }
                    }

                    // The second pair surrounds the RightTop end and is added independently of the
                    // first.
                    DataPos nextPos5 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.Top);
                    DataPos nextPos6 = ObjectUtils.Instance.GetPositionType(block2.hexaObjectAttribute.x, block2.hexaObjectAttribute.y, ObjectUtils.PositionType.RightDown);

                    if (nextPos5 != null && nextPos6 != null)
                    {
                        HexaObject nextBlock1 = CreateManager.Instance.SelectBlockData(nextPos5.x, nextPos5.y);
                        HexaObject nextBlock2 = CreateManager.Instance.SelectBlockData(nextPos6.x, nextPos6.y);
                        if (nextBlock1 != null && nextBlock1.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock1.hexaObjectAttribute.colorType &&
                            nextBlock2 != null && nextBlock2.hexaObjectAttribute.isRemoveAble && criteriaType == nextBlock2.hexaObjectAttribute.colorType)
                        {
                            matchedList.Add(nextBlock1);
                            matchedList.Add(nextBlock2);
                        }
                    }
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else
            {
                matchedList = null;
                return;
            }

            // Example: stem matches and only the LeftDown block's pair matches, so 3 + 2 = 5
            // passes; if neither pair matches, the 3 blocks are dropped.
            if (matchedList.Count >= 5)
            {
                for (int i = 0; i < matchedList.Count; i++)
                {
                    if (mainMatchList.Contains(matchedList[i]) == false)
                        mainMatchList.Add(matchedList[i]);
                }

                allMatched = true;

                //Create Special Match
                resultType = new Data_SpecialMatch();
                resultType.sourceBlocks = new List<HexaObject>();
                // sourceBlocks lists the start, the stem ends, then any matched pairs in the order
                // tested.
                resultType.sourceBlocks.AddRange(matchedList);
                resultType.posX = data.x;
                resultType.posY = data.y;
                resultType.specialMatchColorType = criteriaType;
                resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
            }
        }
    }

    /// <summary>
    /// Tests a shape where the start block has matching LeftTop, RightTop and Down neighbours, plus
    /// a matching block at Downx2. All four are required at once, with no optional parts. Example:
    /// start colour C with C blocks in all four cells gives exactly five blocks and a C Star at the
    /// start cell.
    /// </summary>
    private void CheckMatchYType_1_1(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);

        if (criteriaBlock != null)
        {
            HexaObjectDefine.ColorType criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // The four positions are all taken from the start cell; no lookup is chained off
            // another block.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftTop);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightTop);
            DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Down);
            DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Downx2);
            // Every position must be non-null before any block is looked up; a single null ends
            // the check.
            if (nextPos != null && nextPos2 != null && nextPos3 != null && nextPos4 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                HexaObject block3 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                HexaObject block4 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);

                // Every one of the four blocks must be present, removable and the start colour;
                // one failure returns without touching shared state.
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType &&
                    block3 != null && block3.hexaObjectAttribute.isRemoveAble && criteriaType == block3.hexaObjectAttribute.colorType &&
                    block4 != null && block4.hexaObjectAttribute.isRemoveAble && criteriaType == block4.hexaObjectAttribute.colorType)
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);
                    matchedList.Add(block3);
                    matchedList.Add(block4); 
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else
            {
                matchedList = null;
                return;
            }

            // This is reachable only with all four added, so the list always holds five here; this
            // shape uses equality where the others use at least five.
            if (matchedList.Count == 5)
            {
                for (int i = 0; i < matchedList.Count; i++)
                {
                    // Overlap with blocks gathered by earlier checks is filtered here, just as in
                    // the other shapes.
                    if (mainMatchList.Contains(matchedList[i]) == false)
                        mainMatchList.Add(matchedList[i]);
                }

                allMatched = true;

                //Create Special Match
                resultType = new Data_SpecialMatch();
                resultType.sourceBlocks = new List<HexaObject>();
                resultType.sourceBlocks.AddRange(matchedList);
                resultType.posX = data.x;
                // The Star goes to the start cell, where the LeftTop, RightTop and Down arms meet.
                resultType.posY = data.y;
                resultType.specialMatchColorType = criteriaType;
                resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
            }
        }
    }

    /// <summary>
    /// Same all-or-nothing test as CheckMatchYType_1_1, with the arms at Top, RightDown and
    /// LeftDown, and the fourth block at LeftDownx2 extending the LeftDown arm. All four cells must
    /// hold removable blocks of the start colour for a Star to be recorded at the start cell.
    /// </summary>
    private void CheckMatchYType_1_2(ref List<HexaObject> mainMatchList, DataPos data, ref Data_SpecialMatch resultType)
    {
        if (resultType != null)
            return;

        List<HexaObject> matchedList = new List<HexaObject>();
        HexaObject criteriaBlock = CreateManager.Instance.SelectBlockData(data.x, data.y);

        if (criteriaBlock != null)
        {
            HexaObjectDefine.ColorType criteriaType = criteriaBlock.hexaObjectAttribute.colorType;
            if (criteriaType == HexaObjectDefine.ColorType.None || criteriaType == HexaObjectDefine.ColorType.Star)
                return;

            matchedList.Add(criteriaBlock);

            // Each position comes directly from the start cell, so the LeftDownx2 cell is two
            // steps along the LeftDown arm.
            DataPos nextPos = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.Top);
            DataPos nextPos2 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.RightDown);
            DataPos nextPos3 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDown);
            DataPos nextPos4 = ObjectUtils.Instance.GetPositionType(data.x, data.y, ObjectUtils.PositionType.LeftDownx2);
            if (nextPos != null && nextPos2 != null && nextPos3 != null && nextPos4 != null)
            {
                HexaObject block1 = CreateManager.Instance.SelectBlockData(nextPos.x, nextPos.y);
                HexaObject block2 = CreateManager.Instance.SelectBlockData(nextPos2.x, nextPos2.y);
                HexaObject block3 = CreateManager.Instance.SelectBlockData(nextPos3.x, nextPos3.y);
                HexaObject block4 = CreateManager.Instance.SelectBlockData(nextPos4.x, nextPos4.y);

                // All four conditions are joined with and, so any empty, unremovable or
                // differently coloured cell makes the method return.
                if (block1 != null && block1.hexaObjectAttribute.isRemoveAble && criteriaType == block1.hexaObjectAttribute.colorType &&
                    block2 != null && block2.hexaObjectAttribute.isRemoveAble && criteriaType == block2.hexaObjectAttribute.colorType &&
                    block3 != null && block3.hexaObjectAttribute.isRemoveAble && criteriaType == block3.hexaObjectAttribute.colorType &&
                    block4 != null && block4.hexaObjectAttribute.isRemoveAble && criteriaType == block4.hexaObjectAttribute.colorType) 
                {
                    matchedList.Add(block1);
                    matchedList.Add(block2);
                    matchedList.Add(block3);
                    matchedList.Add(block4);
                }
                else
                {
                    matchedList = null;
                    return;
                }
            }
            else
            {
                matchedList = null;
                return;
            }

            // Holds exactly five once reached, matching the fixed size of this shape.
            if (matchedList.Count == 5)
            {
                for (int i = 0; i < matchedList.Count; i++)
                {
                    if (mainMatchList.Contains(matchedList[i]) == false)
                        mainMatchList.Add(matchedList[i]);
                }

                // allMatched is set only together with the new resultType, so a caller reading
                // either after this call sees a consistent outcome.
                allMatched = true;

                //Create Special Match
                resultType = new Data_SpecialMatch();
                resultType.sourceBlocks = new List<HexaObject>();
                resultType.sourceBlocks.AddRange(matchedList);
                resultType.posX = data.x;
                // posY pairs with posX as the start cell's coordinates, the junction of the three
                // arms.
                resultType.posY = data.y;
                resultType.specialMatchColorType = criteriaType;
                resultType.specialMatchType = HexaObjectDefine.BlockType.Star;
            }
        }
    }
}

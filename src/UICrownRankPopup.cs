/*
 * Builds a scrolling leaderboard from the league's current or previous ranking list, reusing a
 * pool of slots that each hold one rank item. Init creates slots and fills them with the layout
 * hidden; CheckRankUp must follow, since it shows the layout, enables Update and may start the
 * rank-up animation. While scrolling, Update moves the player's item under pivotRankUP once the
 * content position passes the player's precomputed bounds, and returns it to its slot when back in
 * range. OnClose stops the animation and restores the player's item and slot height.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChampLeague;
using UnityEngine;
using UnityEngine.UI;

public class UICrownRankPopup : MonoBehaviour
{
    /// <summary>
    /// Pool size; CreateContents indexes listSlots by rank, so a ranking list longer than the pool
    /// cannot be shown.
    /// </summary>
    static readonly int SLOT_COUNT = 20;
    static readonly int NOT_EXIST = -1;
    /// <summary>
    /// Scroll position GetPosYUsingIndex(player - INDEX_BOTTOM) is taken as the point where the
    /// player's row is the last of DISPLAY_SLOT_COUNT visible rows.
    /// </summary>
    static readonly int INDEX_BOTTOM = 6;
    static readonly int DISPLAY_SLOT_COUNT = 7;
    public enum TYPE { CURRENT_RANK, PREV_RANK }

    [SerializeField] Button btnClose;
    [SerializeField] Button btnTutorial;
    [SerializeField] Button btnPlay;
    [SerializeField] Text txtRemainTime;

    [Header("--- 슬롯 ---")]
    [SerializeField] GameObject prefabSlot;
    [SerializeField] float slotMinWidth;
    [SerializeField] float slotMinHeight;
    [SerializeField] float slotSpacing;

    [Header("--- 랭크 정보 ---")]
    [SerializeField] GameObject prefabSlotItem;

    [SerializeField] VerticalLayoutGroup verticalLayout;
    [SerializeField] RectTransform rtContent;
    
    [SerializeField] Transform pivotRankUP;

    /// <summary>
    /// Set in CreateContents; the bottom value is negative for the top six ranks, e.g. player index
    /// 3 gives index -3.
    /// </summary>
    float userRankTopPosY;
    float userRankBottomPosY;
    List<UIContentSlot> listSlots = new List<UIContentSlot>();

    /// <summary>
    /// Record whether the matching check has moved the player's item under pivotRankUP, so each
    /// move or return happens once per crossing.
    /// </summary>
    bool isScrollUp;
    bool isScrollDown;

    /// <summary>
    /// Gates Update; set by CheckRankUp and cleared by OnClose and OnRankingUpdated.
    /// </summary>
    bool isCreated;

    float rankUpDuration = 1f;
    ChampManager champManager;

    /// <summary>
    /// Index of the signed-in user in listRankInfo and listSlots, or NOT_EXIST when the user is
    /// absent.
    /// </summary>
    int indexPlayer = NOT_EXIST;

    /// <summary>
    /// True while ShowRankUp owns the player's item; Update and OnRankingUpdated do nothing
    /// meanwhile.
    /// </summary>
    bool showRankUp;

    List<RankInfo> listRankInfo;
    /// <summary>
    /// Only decremented, so the one-frame skip happens just on the first activation.
    /// </summary>
    int skipSomeFrame = 1;

    Coroutine coroutineRankUP;

    public Button CloseButton {get{return btnClose;}}
    public Button TutorialButton {get{return btnTutorial;}}
    public Button PlayButton {get{return btnPlay;}}


    public void SetReaminTime(int sec)
    {
        if (txtRemainTime == null)
            return;

        txtRemainTime.text = GameUtils.SecToDHMS(sec);
    }

    public void SetTimeOver()
    {
        // Font is refreshed for the current locale before the localized text is assigned.
        Singleton<LocaleManager>.Instance.UpdateFont(txtRemainTime);
        txtRemainTime.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Title_League_Over");
    }

    // listRankInfo 리스트가 변경되기 전에 Init을 실행해주면 된다.
    public void Init(TYPE type = TYPE.CURRENT_RANK)
    {
        // Cached for CheckRankUp, which reads the rank-up flag and previous rank from it.
        champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;

        // 전판 랭킹의 경우, PrevRankingList 값 할당해줌
        if(type == TYPE.CURRENT_RANK)
            listRankInfo = Singleton<MetaContentsManager>.Instance.champLeagueManager.LeagueData.RankingList;
        else
            listRankInfo = Singleton<MetaContentsManager>.Instance.champLeagueManager.LeagueData.PrevRankingList;

        // CreateContents reads listRankInfo, so the list must be assigned before this point.
        CreateSlots();
        CreateContents();
    }

    public void OnClose()
    {
        // Cleared first so Update stops moving the player's item while it is being restored.
        isCreated = false;

        if(coroutineRankUP != null)
        {
            StopCoroutine(coroutineRankUP);
            coroutineRankUP = null;
        }

        // StopAllCoroutines also ends SlotSizeUp; the slot returns to full minHeight because
        // ShowRankUp had set it to 0.
        if(showRankUp)
        {
            StopAllCoroutines();
            showRankUp = false;

            if(indexPlayer != NOT_EXIST)
            {
                listSlots[indexPlayer].Reparent();
                listSlots[indexPlayer].SetHeight(listSlots[indexPlayer].layoutElement.minHeight);
            }
        }
    }

    public void OnRankingUpdated()
    {
        // Rebuilding now would pull slots out from under the running animation.
        if(showRankUp)
            return;

        isCreated = false;
        // Init uses its default CURRENT_RANK here, and isCreated stays false until CheckRankUp
        // runs again.
        Init();
    }

    public void CreateSlots()
    {
        // Starts from the current count, so repeated calls only add missing slots; with 20 already
        // present nothing is created.
        for(int i = listSlots.Count; i < SLOT_COUNT; i++)
        {
            var slotGO = Instantiate(prefabSlot, verticalLayout.transform);
            var slot = slotGO.GetComponent<UIContentSlot>();

            slot.SetMinSize(slotMinWidth,slotMinHeight);

            listSlots.Add(slot);
        }
    }

    public void CreateContents()
    {
        // Layout stays hidden until CheckRankUp shows it again.
        verticalLayout.gameObject.SetActive(false);

        // Returns a moved player item to its slot before indexPlayer is reset.
        if((isScrollUp || isScrollDown) && indexPlayer != NOT_EXIST)
            listSlots[indexPlayer].Reparent();
        isScrollUp = false;
        isScrollDown = false;
        indexPlayer = NOT_EXIST;

        List<LeagueRewardInfo_Json> listReward = Singleton<MetaContentsManager>.Instance.champLeagueManager.LeagueData.RewardTable;

        for(int i=0; i < listRankInfo.Count; i++)
        {
            CrownRankSlotData item = new CrownRankSlotData();
            item.rank = i + 1;
            // The player is matched by ca_uid against the signed-in user.
            item.isPlayer = listRankInfo[i].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid;
            item.fb_uid = listRankInfo[i].fb_uid;

            string nicName = listRankInfo[i].fname;

            // Empty names fall back to "You" for the player, or "toy" plus the ca_uid, e.g. 42
            // gives "toy42".
            if(string.IsNullOrEmpty(nicName))
            {
                if(item.isPlayer)
                    nicName = "You";
                else
                    nicName = string.Format("toy{0}", listRankInfo[i].ca_uid);
            }

            item.name = nicName;
            item.score = listRankInfo[i].league_point;
            // The reward table is read by rank index, so it needs at least as many entries as
            // listRankInfo.
            item.reward_1_iid = listReward[i].reward_1;
            item.reward_1_value = listReward[i].reward_1_num;
            item.reward_2_iid = listReward[i].reward_2;
            item.reward_2_value = listReward[i].reward_2_num;


            // Items are reused; a new one is only instantiated for a slot without one.
            var itemGO = listSlots[i].GetItem();


            if(itemGO == null)
            {
                itemGO = Instantiate(prefabSlotItem);
                listSlots[i].SetItem(itemGO);
            }
            
            var ui = itemGO.GetComponent<UICrownRankSlotItem>();
            ui.Setup(item);

            // With slotMinHeight 100 and slotSpacing 10, player index 10 gives top 1100 and bottom
            // index 4 gives 440.
            if(item.isPlayer)
            {
                indexPlayer = i;

                // 유저 아이템포지션 저장
                userRankTopPosY = GetPosYUsingIndex(indexPlayer);
                
                int indexBottom = indexPlayer - INDEX_BOTTOM;
                userRankBottomPosY = GetPosYUsingIndex(indexBottom);
            }
    
            listSlots[i].SetActive(true);
        }

        // Pool slots beyond the list length are hidden.
        for(int i = listRankInfo.Count; i<listSlots.Count; i++)
        {
            listSlots[i].SetActive(false);
        }

    }

    void Update()
    {
        if(!isCreated)
            return;

        if(skipSomeFrame > 0)
        {
            skipSomeFrame--;
            return;
        }
        

        if(showRankUp)
            return;

        if(indexPlayer == NOT_EXIST)
            return;

        // Both checks run every frame, so the item can be moved by either edge.
        CheckScrollUp();
        CheckScrollDown();
    }

    /// <summary>
    /// Once the content position reaches userRankTopPosY, the player's item moves under pivotRankUP
    /// at local y -45; when the position drops back below, Reparent returns it.
    /// </summary>
    void CheckScrollUp()
    {
        
            
        // 유저등수가 보여지면
        if(userRankTopPosY <= GetScrollViewPosY())
        {
            if(!isScrollUp)
            {
                isScrollUp = true;

                var itemGO = listSlots[indexPlayer].GetItem();
                // Assigning transform.parent keeps the world position, so only y is then forced.
                itemGO.transform.parent = pivotRankUP;
                
                var pos = itemGO.transform.localPosition;
                pos.y = -45f;
                itemGO.transform.localPosition = pos;
            }

        }
        else
        {
            if(isScrollUp)
            {
                isScrollUp = false;
                listSlots[indexPlayer].Reparent();
            }
        }
    }

    /// <summary>
    /// Mirrors CheckScrollUp: at or below userRankBottomPosY the item moves under pivotRankUP at
    /// local y -585.
    /// </summary>
    void CheckScrollDown()
    {
        
        // 유저등수가 보여지면
        if(GetScrollViewPosY() <= userRankBottomPosY)
        {
            if(!isScrollDown)
            {
                isScrollDown = true;

                var itemGO = listSlots[indexPlayer].GetItem();
                itemGO.transform.parent = pivotRankUP;
                
                var pos = itemGO.transform.localPosition;
                pos.y = -585f;
                itemGO.transform.localPosition = pos;
            }

        }
        else
        {
            if(isScrollDown)
            {
                isScrollDown = false;
                listSlots[indexPlayer].Reparent();
            }
        }
    }

    /// <summary>
    /// The content's anchored y stands in for the scroll position and is compared against
    /// GetPosYUsingIndex values.
    /// </summary>
    float GetScrollViewPosY()
    {
        return rtContent.anchoredPosition.y;
    }

    void SetScrollViewPosY(float posY)
    {
        var pos = rtContent.anchoredPosition;
        pos.y = posY;
        rtContent.anchoredPosition = pos;
    }

    void LogItemPos()
    {
        // Reads the first five slots, which CreateSlots always provides.
        for(int i=0; i < 5; i++)
        {
            UIContentSlot slot = listSlots[i];
            Debug.LogFormat("SLOT [{0}] {1}",i, slot != null ? slot.transform.position.ToString() : "NULL");
        }

        

    }

    public void CheckRankUp()
    {
        // Lets Update start its scroll checks, after its one skipped frame.
        isCreated = true;
        verticalLayout.gameObject.SetActive(true);
        
        Debug.Log("champManager.LeagueData.IsRankUp : " + champManager.LeagueData.IsRankUp);
        if(champManager.LeagueData.IsRankUp)
        {
            Debug.Log("[RANK] RankUp Start");
            // The flag is cleared even when the player is absent, so the animation plays at most
            // once per rank-up.
            showRankUp = indexPlayer != NOT_EXIST;
            champManager.LeagueData.ClearRankUp();
        }

        if(showRankUp)
        {
            coroutineRankUP = StartCoroutine(ShowRankUp(champManager.LeagueData.PreviousPlayerRank));
        }
    }

    /// <summary>
    /// Moves the player's item from its previous rank's slot to its current one over rankUpDuration
    /// while the player's slot grows from zero height.
    /// </summary>
    IEnumerator ShowRankUp(int prevRank)
    {
        // With 20 entries, index 10 leaves 10 rows (≥7) so the view jumps to the player; index 15
        // leaves 5 and it does not.
        if(listRankInfo.Count - indexPlayer >= DISPLAY_SLOT_COUNT)
        {
            SetScrollViewPosY(GetPosYUsingIndex(indexPlayer));
        }

        // Waits a frame so the scroll position is applied before slot positions are used.
        yield return null;

        LogItemPos();

        // Rank is 1-based; e.g. player index 3 and previous rank 20 gives 19, and 19 - 3 = 16 > 7
        // caps it at 10.
        int indexPrevPlayerRank = prevRank - 1;
        
        // 7명취계인경우는 예외처리
        if(indexPrevPlayerRank - indexPlayer > DISPLAY_SLOT_COUNT)
        {
            indexPrevPlayerRank = indexPlayer + DISPLAY_SLOT_COUNT;
        }
        // Also caps the index at the last list entry.
        indexPrevPlayerRank = Mathf.Min(indexPrevPlayerRank, listRankInfo.Count - 1);


        GameObject playerItem = listSlots[indexPlayer].GetItem();

        // 이전 랭크값을 보여주기 위해, 이전 포지션에 아이템을 임시로 보냄
        playerItem.transform.parent = listSlots[indexPrevPlayerRank].transform;
        // Zero local position and unit scale place the item exactly over the previous rank's slot.
        playerItem.transform.localPosition = Vector3.zero;
        playerItem.transform.localScale = Vector3.one;

        // Lets the item render at the previous rank for one frame.
        yield return null;

        // 슬롯을 고정하기 위해 슬롯에서 분리
        playerItem.transform.parent = pivotRankUP;

        // 플레이어 슬롯을 0으로 사이즈 축소
        listSlots[indexPlayer].SetHeight(0);
        // Rebuilt at once so the following rows shift up before positions are read.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rtContent);


        float elapsedTime = 0f;
        // The target is read after the rebuild, so it reflects the collapsed player slot.
        Vector3 startPos = playerItem.transform.position;
        // Uses the slot after the player's, or the player's own slot when it is the last one.
        Vector3 targetPos = indexPlayer + 1 < listSlots.Count ? listSlots[indexPlayer + 1].transform.position : listSlots[indexPlayer].transform.position;

        Debug.Log("Target Item Pos : " +targetPos);
        float distanceY = (targetPos.y - startPos.y);

        // 포지션이 변경되면서, 사이즈를 확대해준다.
        StartCoroutine(SlotSizeUp(listSlots[indexPlayer], rankUpDuration));

        // Runs while elapsed ≤ duration, so the last pass may stop short of rate 1; the position
        // is snapped after the loop.
        while(elapsedTime <= rankUpDuration)
        {
            float rate = Mathf.Min(elapsedTime/ rankUpDuration, 1.0f);
            float movedDistance = distanceY * rate;

            // Only y moves; x stays at the start value and z becomes 0 from the two-argument
            // Vector3.
            playerItem.transform.position = new Vector3(startPos.x, startPos.y + movedDistance);

            yield return null;
            elapsedTime += Time.deltaTime;
        }

        // Reparenting
        listSlots[indexPlayer].SetItem(playerItem);
        // Snaps to the slot's exact position after reattaching.
        playerItem.transform.position = listSlots[indexPlayer].transform.position;

        // Re-enables the scroll checks in Update.
        showRankUp = false;

        yield return null;

        LogItemPos();
    }

    /// <summary>
    /// Grows the slot linearly to layoutElement.minHeight, rebuilding the layout each frame so
    /// lower rows follow; minHeight 100 is 50 at half time, and the final SetHeight guarantees full
    /// height.
    /// </summary>
    IEnumerator SlotSizeUp(UIContentSlot slot, float duration)
    {
        float elapsedTime = 0f;

        while(elapsedTime <= duration)
        {
            float rate = Mathf.Min(elapsedTime/duration, 1.0f);
            float targetHeight = slot.layoutElement.minHeight * rate;

            slot.SetHeight(targetHeight);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rtContent);

            yield return null;
            elapsedTime += Time.deltaTime;
        }

        slot.SetHeight(slot.layoutElement.minHeight);

        
    }

    // 인덱스를 실질 포지션으로 변환
    float GetPosYUsingIndex(int index)
    {
        // Height plus spacing per row: 100 and 10 at index 3 give 330; negative indices give
        // negative values.
        return (index * (slotMinHeight + slotSpacing)) ;
    }
}

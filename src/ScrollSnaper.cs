/*
 * Snaps a vertical ScrollRect to item slots of height itemHeight and reports the chosen slot index
 * through OnStoped. After a drag ends, WaitForSlow waits for the free scroll to slow down, picks
 * the nearer of the current and next slot centres, eases the content there and then stops it. A
 * new drag cancels that pending snap, and ScrollUp or ScrollDown jump one item at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ScrollSnaper : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    // generic
    private ScrollRect scroll;
    /// <summary>
    /// Distance in content units at which easing ends and the position is set exactly.
    /// </summary>
    public float movementTreshold = 5f;
    public float itemHeight;
    public float scrollSpeed = 0.2f;

    private Coroutine coroutineWaitForSlow = null;

    public Action OnBeginDrag;
    public Action<int> OnStoped;

    // clamping
    public bool useClamp = false;
    public int clampMin = -1;
    public int clampMax = -1;
    /// <summary>
    /// Compared with the squared velocity, so 4000 means about 63 units per second.
    /// </summary>
    public float minimumSpeed = 4000f;

    private void OnEnable()
    {
        this.Initialize();
    }

    private void Initialize()
    {
        this.scroll = GetComponent<ScrollRect>();
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Stopping the snap here keeps the coroutine from pulling the content while the user drags
        // it.
        if (coroutineWaitForSlow != null)
        {
            StopCoroutine(coroutineWaitForSlow);
        }

        if (OnBeginDrag != null)
        {
            OnBeginDrag();
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (coroutineWaitForSlow != null)
        {
            StopCoroutine(coroutineWaitForSlow);
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        coroutineWaitForSlow = StartCoroutine(WaitForSlow());
    }

    public void ScrollUp()
    {
        this.ScrollItem(1);
    }

    public void ScrollDown()
    {
        this.ScrollItem(-1);
    }

    private void ScrollItem(int value)
    {
        if (scroll == null)
        {
            return;
        }

        if (coroutineWaitForSlow != null)
        {
            StopCoroutine(coroutineWaitForSlow);
        }
        Vector2 pos = scroll.content.anchoredPosition;
        pos.y += itemHeight * value;
        scroll.content.anchoredPosition = pos;

        
        // The cast truncates toward zero, so negative positions get one subtracted: with
        // itemHeight 100, y -50 gives 0 and then -1. The clamp's upper bound here is clampMax
        // minus one.
        int itemIndex = (int)(scroll.content.anchoredPosition.y / itemHeight);
        if (scroll.content.anchoredPosition.y < 0)
        {
            itemIndex--;
        }
        if (useClamp && clampMin != -1 && clampMax != -1)
        {
            itemIndex = Mathf.Clamp(itemIndex, clampMin, clampMax - 1);
        }
        
        if (OnStoped != null)
        {
            OnStoped(itemIndex);
        }
    }

    private IEnumerator WaitForSlow()
    {
        while (scroll.velocity.sqrMagnitude > minimumSpeed)
        {
            yield return null;
        }

        // Example with itemHeight 100, y 230 and upward velocity: indexItem 2, indexNext 3,
        // centres 250 and 350; 230 is 20 from 250, so the target is 250 and index 2 is reported.
        int indexItem = (int)(scroll.content.anchoredPosition.y / itemHeight);
        int indexNext = (scroll.velocity.y > 0) ? indexItem + 1 : indexItem - 1;

        if (useClamp && clampMin != -1 && clampMax != -1)
        {
            indexItem = Mathf.Clamp(indexItem, clampMin, clampMax);
            indexNext = Mathf.Clamp(indexNext, clampMin, clampMax);
        }
        
        float posYCurrent = indexToPosition(indexItem);
        float posYNext = indexToPosition(indexNext);
        
        
        int indexStoped = indexItem;
        
        Vector2 target = scroll.content.anchoredPosition;
        if (Mathf.Abs(scroll.content.anchoredPosition.y - posYCurrent) < Mathf.Abs(scroll.content.anchoredPosition.y - posYNext))
        {
            target.y = posYCurrent;
        }
        else
        {
            target.y = posYNext;
            indexStoped = indexNext;
        }
        
        Vector2 currensPos = scroll.content.anchoredPosition;
        while (Vector2.Distance(scroll.content.anchoredPosition, target) > movementTreshold)
        {
            // Each frame covers scrollSpeed of the remaining gap: at 0.2 a gap of 100 shrinks to
            // 80, then 64, until it is within movementTreshold.
            currensPos.y = Mathf.Lerp(scroll.content.anchoredPosition.y, target.y, scrollSpeed);
            scroll.content.anchoredPosition = currensPos;
            yield return null;
        }


        // Setting the exact target and clearing velocity keep the ScrollRect's inertia from moving
        // the content again.
        scroll.content.anchoredPosition = target;
        scroll.velocity = Vector2.zero;
        
        if (OnStoped != null)
        {
            OnStoped(indexStoped);
        }
    }

    private float indexToPosition(int index)
    {
        return index * itemHeight + itemHeight*0.5f;
    }

}

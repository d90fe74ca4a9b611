/*
 * Fires OnStartTimerFinished once, startTimerDuration seconds after Start, so the owner can react.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFirstLevelInfoPopupTuto : MonoBehaviour
{
    public System.Action OnStartTimerFinished = null;
    public float startTimerDuration = 5;

    private void Start()
    {
        // The callback is captured when the coroutine starts, so it must be set before Start runs;
        // a later assignment is not seen.
        StartCoroutine(Timer(startTimerDuration, OnStartTimerFinished));
    }

    private IEnumerator Timer(float sec, System.Action OnComplete)
    {
        yield return new WaitForSeconds(sec);

        if(OnComplete != null)
            OnComplete();
    }
}

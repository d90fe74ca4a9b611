/*
 * Animates an attached Slider from one value to another over a set time, then runs an optional
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

// slider 에 opening 용 
[RequireComponent(typeof(Slider))]
public class UISlider : MonoBehaviour
{
    [SerializeField]
    private Slider _slider;

    public float Value { set { _slider.value = value; } }

    public void FillAnimation(float from, float to, float duration, Action OnComplete = null)
    {
        _slider.value = from;
        StartCoroutine(animation(from, to, duration, OnComplete));
    }

    private IEnumerator animation(float from, float to, float duration, Action OnComplete)
    {
        float elapsed = 0;
        float value = 0;
        while (elapsed < duration)
        {
            // Elapsed is read before it grows, so the first frame shows from. For example, 0.5s
            // into 2s from 0 to 1 gives 0.25. With duration 0, the slider jumps straight to to.
            value = Mathf.Lerp(from, to, elapsed / duration);

            elapsed += Time.deltaTime;

            _slider.value = value;

            yield return null;
        }
        _slider.value = to;

        if (OnComplete != null)
            OnComplete();
    }
}

/*
 * Relays Animator animation events named PlaySound and AnimEvtInt to whichever Action listener is
 * assigned, doing nothing when none is.
 */
using System;
using UnityEngine;

public class AnimEvtHandler : MonoBehaviour
{
    public Action<int> OnAnimEvtInt;
    public Action<string> OnPlaySoundEvent;
    public Animator animator;

    public void PlaySound(string param)
    {
        if (OnPlaySoundEvent != null)
        {
            OnPlaySoundEvent(param);
        }
    }

    public void AnimEvtInt(int param)
    {
        if (OnAnimEvtInt != null)
        {
            OnAnimEvtInt(param);
        }
    }
}

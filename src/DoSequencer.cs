/*
 * Runs queued steps one after another on a Unity MonoBehaviour. Add gives each step the sequencer
 * and enqueues it, and StartSequence stores the completion callback and runs the head of the
 * queue. Each step signals the sequencer when it is done, which dequeues and runs the next one. A
 * step can finish at once (DoInstant), after a coroutine wait (DoDelay), or whenever outside code
 * invokes the callback handed to it (DoWait). When the queue is empty, the stored callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoBase {
    protected DoSequencer sequencer;

    public void SetSequencer(DoSequencer evtSequencer) {
        sequencer = evtSequencer;
    }

    public virtual void Do() {
        OnFinished();
    }

    /// <summary>
    /// Steps that finish synchronously re-enter DoSequence on the same call stack, so a long run of
    /// instant steps nests that deep.
    /// </summary>
    protected void OnFinished() {
        if (sequencer != null)
            sequencer.OnDoFinished();
    }
}

public class DoDelay : DoBase {
    float duration;

    public DoDelay(float sec) {
        duration = sec;
    }

    public override void Do() {
        sequencer.Delay(duration, OnFinished);
    }
}

public class DoInstant : DoBase {
    System.Action action;
    public DoInstant(System.Action doSomething) {
        action = doSomething;
    }

    public override void Do() {
        if (action != null)
            action();

        OnFinished();
    }
}

public class DoSequencer : MonoBehaviour {
    Queue<DoBase> queue = new Queue<DoBase>();
    Action OnSequenceFinished;

    public void Add(DoBase evt) {
        evt.SetSequencer(this);
        queue.Enqueue(evt);
    }

    /// <summary>
    /// Each call replaces the previous completion callback, and with an empty queue it fires at
    /// once.
    /// </summary>
    public void StartSequence(Action OnFinished = null) {
        OnSequenceFinished = OnFinished;
        DoSequence();
    }

    void DoSequence() {
        if (queue.Count > 0) {
            var evt = queue.Dequeue();
            evt.Do();
        }
        else {
            if (OnSequenceFinished != null)
                OnSequenceFinished();
        }
    }

    public void Clear() {
        queue.Clear();
    }

    public void OnDoFinished() {
        DoSequence();
    }

    // delay
    public void Delay(float sec, System.Action OnFinished) {
        StartCoroutine(DoDelay(sec, OnFinished));
    }

    private IEnumerator DoDelay(float sec, System.Action OnFinished) {
        yield return new WaitForSeconds(sec);
        OnFinished();
    }
}

public class DoWait : DoBase {
    System.Action<System.Action> action;
    public DoWait(System.Action<System.Action> actionDoWait) {
        action = actionDoWait;
    }

    public override void Do() {
        if (action != null)
            action(OnFinished);
    }
}

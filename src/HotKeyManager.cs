/*
 * Watches every frame for S being released while a Control or Command key is held, and then has
 * MapToolManager log the hotkey and save the map.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary> Manage HotKey Events. </summary>
public class HotKeyManager : Singleton<HotKeyManager>
{
    void Awake()
    {
        var inputStream = Observable.EveryUpdate()
                       .Where(_ =>
                           (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) &&
                           Input.GetKeyUp(KeyCode.S));

        // Buffer closes each batch after 100 ms with no further match, First takes that batch and
        // Repeat resubscribes, so a burst of releases within 100 ms saves once.
        inputStream.Buffer(inputStream.Throttle(TimeSpan.FromMilliseconds(100)))
             .First()
             .Repeat()
             .Subscribe(_ =>
             {
                 MapToolManager.Instance.Log("HOTKEY[Ctrl+S] Pressed.");
                 MapToolManager.Instance.SaveMap();
             });
    }
}

using System;
using UnityEngine;

/// <summary>
/// Tutorial layer of the level info popup: on the player's first level a finger points at the play
/// button, and the level starts by itself when the tutorial's timer ends. While it shows, the popup
/// cannot be closed.
/// </summary>
public class UILevelInfo : MonoBehaviour
{
	public UIFirstLevelInfoPopupTuto firstLevelTuto;

	public bool IsActiveTutorial
	{
		get { return firstLevelTuto.gameObject.activeSelf; }
	}

	/// <summary>
	/// onTimer must be set before the tutorial object first becomes active, because its timer
	/// takes the callback when it starts.
	/// </summary>
	public void SetTutorial(bool show, Action onTimer)
	{
		firstLevelTuto.OnStartTimerFinished = onTimer;
		firstLevelTuto.gameObject.SetActive(show);
	}
}

/*
 * Animates a pooled booster icon to a world position. SetIcon picks the sprite by booster ID.
 * MoveToPosition starts a coroutine that moves the icon linearly over the given time, then calls
 * the arrival callback and despawns the icon into the game effect pool.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class FxOneTryBooster : MonoBehaviour {
	[SerializeField]
	private Image imgIcon;
	
	public void SetIcon(int iid) {
		imgIcon.sprite = Singleton<ImageManager>.Instance.BoosterItemImage[iid];
	}
	
	public void MoveToPosition(Vector3 targetWorldPos, float duration, System.Action OnArrive) {
		StartCoroutine(moveToDuration(targetWorldPos, duration, OnArrive));
	}
	
	/// <summary>
	/// The speed parameter is used as units per second.
	/// </summary>
	IEnumerator moveTo(Vector3 targetWorldPos, float speed, System.Action OnArrive) {
		float reaminDistance = Vector3.Distance(transform.position, targetWorldPos);
		float moved = 0f;
		
		while (reaminDistance > 0f) {
			yield return null;
			moved = Time.deltaTime * speed;
			reaminDistance -= moved;
			transform.position = Vector3.MoveTowards(this.transform.position, targetWorldPos, moved);
		}
		
		// arrive
		transform.position = targetWorldPos;
		OnArrive();
		PoolManager.Pools["PoolManager_GameEffect"].Despawn(transform);
	}
	
	IEnumerator moveToDuration(Vector3 targetWorldPos, float duration, System.Action OnArrive) {
		Vector3 startWorldPos = transform.position;
		float elapsedTime = 0;
		
		while(elapsedTime < duration) {
			// Interpolates from the start position captured at launch, and the final snap covers
			// the last frame. A duration of 0 or less moves the icon at once.
			transform.position = Vector3.Lerp(startWorldPos, targetWorldPos, (elapsedTime / duration));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		
		// arrive
		transform.position = targetWorldPos;
		OnArrive();
		PoolManager.Pools["PoolManager_GameEffect"].Despawn(transform);
	}
}

using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shared tweens.
/// </summary>
public class TweenManager : Singleton<TweenManager>
{
	protected TweenManager() { }

	/// <summary>
	/// Slides target by (dx, dy) and back, each way over duration, looping until paused or killed.
	/// </summary>
	public Sequence MoveLoop(Transform target, float dx, float dy, float duration)
	{
		Vector3 from = target.localPosition;
		Vector3 to = from + new Vector3(dx, dy, 0f);

		return DOTween.Sequence()
			.Append(target.DOLocalMove(to, duration))
			.Append(target.DOLocalMove(from, duration))
			.SetLoops(-1);
	}
}

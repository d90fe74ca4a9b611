using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shakes the board when a big blast goes off.
/// </summary>
public class BoardShaker : MonoBehaviour
{
	public float duration = 0.3f;
	public float strength = 0.1f;

	public void Shake()
	{
		Transform board = Singleton<CreateManager>.Instance.Blocks;
		board.DOKill(true);
		Vector3 rest = board.localPosition;
		board.DOShakePosition(duration, strength).OnComplete(() => board.localPosition = rest);
	}
}

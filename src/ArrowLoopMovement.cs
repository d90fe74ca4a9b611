/*
 * Moves the object's local Y to localDownY and back forever, using a DOTween yoyo loop with the
 * configured duration and ease.
 */
using DG.Tweening;
using UnityEngine;

public class ArrowLoopMovement : MonoBehaviour
{
    public float localDownY;
    public float duration;
    public Ease ease;

    // Use this for initialization
    void Start ()
    {
        transform.DOLocalMoveY(localDownY, duration).SetLoops(-1, LoopType.Yoyo).SetEase(ease);
    }	
}

/*
 * Applies the order looked up for key to a SpriteRenderer, and does nothing while target is unset.
 */
using UnityEngine;

public class SpriteRendererOrder : BaseOrder
{
    public SpriteRenderer target;

    public override bool Verification()
    {
        return target != null;
    }

    public override void SetSortingOrder()
    {
        target.sortingOrder = order;
    }
}

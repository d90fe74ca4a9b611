/*
 * Applies the order looked up for key to a Canvas, and does nothing while target is unset.
 */
using UnityEngine;

public class CanvasOrder : BaseOrder
{
    public Canvas target;

    public override bool Verification()
    {
        return target != null;
    }

    public override void SetSortingOrder()
    {
        target.sortingOrder = order;
    }
}

/*
 * Applies the order looked up for key to a MeshRenderer, and does nothing while target is unset.
 */
using UnityEngine;

public class MeshRendererOrder : BaseOrder
{
    public MeshRenderer target;

    public override bool Verification()
    {
        return target != null;
    }

    public override void SetSortingOrder()
    {
        target.sortingOrder = order;
    }
}

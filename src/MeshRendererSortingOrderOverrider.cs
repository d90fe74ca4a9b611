/*
 * Forces a MeshRenderer's sorting layer and order every frame, so changes made elsewhere are
 * overwritten; an empty layerName or a missing renderer turns this off.
 */
using UnityEngine;

public class MeshRendererSortingOrderOverrider : MonoBehaviour
{
    public MeshRenderer targetMeshRenderer;
    public string layerName;
    public int orderInLayer;

    // Update is called once per frame
    void Update()
    {
        if (targetMeshRenderer != null && string.IsNullOrEmpty(layerName) == false)
        {
            targetMeshRenderer.sortingLayerName = layerName;
            targetMeshRenderer.sortingOrder = orderInLayer;
        }
    }
}

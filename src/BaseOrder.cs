/*
 * Keeps a component's sorting order in step with a value that OrderInLayerManager holds for key.
 * Awake subscribes to the manager, looks up the current value and applies it, but only when key is
 * set and Verification passes. Later broadcasts reapply order when their key matches. Subclasses
 * choose the target through Verification and SetSortingOrder.
 */
using UnityEngine;

public class BaseOrder : MonoBehaviour
{
    public string key;
    [HideInInspector]
    public int order;

    void Awake()
    {
        if (string.IsNullOrEmpty(key) || Verification() == false)
        {
            return;
        }
        
        Initialize();
    }

    public virtual bool Verification()
    {
        return true;
    }

    public virtual void SetSortingOrder()
    {
    }

    void Initialize()
    {
        if (string.IsNullOrEmpty(key) == false)
        {
            Singleton<OrderInLayerManager>.Instance.SubscribeOrderChanged(OnLayerUpdate);
            order = Singleton<OrderInLayerManager>.Instance.GetOrderInLayer(key);
            SetSortingOrder();
        }
    }

    void OnDestroy()
    {
        if (Singleton<OrderInLayerManager>.Instance != null)
        {
            Singleton<OrderInLayerManager>.Instance.UnsubscribeOrderChanged(OnLayerUpdate);
        }
    }

    void OnLayerUpdate(OrderKVP kvp)
    {
        // Verification is checked again on each broadcast, so if the target is cleared after
        // Awake, SetSortingOrder stops running.
        if (string.IsNullOrEmpty(kvp.key) || Verification() == false)
        {
            return;
        }
        
        if (kvp.key == key)
        {
            order = kvp.order;
            SetSortingOrder();
        }
    }
}

/*
 * Layout slot that holds one child GameObject. It parents the child and resets its local position
 * and scale, and sizes itself through a LayoutElement for the surrounding layout.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class UIContentSlot : MonoBehaviour
{
    [SerializeField] public LayoutElement layoutElement;

    private GameObject goItem;
    /// <summary>
    /// Replaces the held reference without touching any earlier item, which stays parented here.
    /// </summary>
    public void SetItem(GameObject go)
    {
        goItem = go;
        goItem.transform.parent         = this.transform;
        goItem.transform.localPosition  = Vector3.zero;
        goItem.transform.localScale     = Vector3.one;
    }

    /// <summary>
    /// Puts the held item back under this slot after something else moved it, and does nothing when
    /// no item was set.
    /// </summary>
    public void Reparent()
    {
        if (goItem != null)
        {
        goItem.transform.parent         = this.transform;
        goItem.transform.localPosition  = Vector3.zero;
        goItem.transform.localScale     = Vector3.one;
        }
    }

    public GameObject GetItem()
    {
        return goItem;
    }

    public void SetActive(bool bActive)
	{
		this.gameObject.SetActive(bActive);
	}

    /// <summary>
    /// Both size setters do nothing when layoutElement is not assigned.
    /// </summary>
    public void SetMinSize(float minWidth, float minHeight)
    {
        if (layoutElement != null)
        {
            layoutElement.minWidth = minWidth;
            layoutElement.minHeight = minHeight;
        }
    }

    /// <summary>
    /// Changes the sizeDelta height of the RectTransform on layoutElement's object, not the
    /// LayoutElement settings. A parent layout that controls child height can replace this value.
    /// </summary>
    public void SetHeight(float height)
    {
        if (layoutElement != null)
        {
                RectTransform rt = layoutElement.GetComponent<RectTransform>();
                var size = rt.sizeDelta;
                size.y = height;
                rt.sizeDelta = size;
        }
    }
}

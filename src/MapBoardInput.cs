/*
 * Forwards pointer input on a map tool board tile to MapToolManager: a left press, or entering
 * while the left button is held, calls ClickMapTile, and the right button in either case calls
 * DespawnChild.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapBoardInput : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
    /// <summary>
    /// Tile coordinates set from outside; the handlers pass the GameObject, not x and y.
    /// </summary>
    public int x;
    public int y;

    bool isDrag;
    
    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            MapToolManager.Instance.ClickMapTile(gameObject);
        }
        else if (eventData.button == PointerEventData.InputButton.Right)
        {
            MapToolManager.Instance.DespawnChild(gameObject);
        }
    }

    /// <summary>
    /// Checking held buttons on enter lets one drag paint or clear across many tiles.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Input.GetMouseButton(0))
        {
            MapToolManager.Instance.ClickMapTile(gameObject);
        }
        else if (Input.GetMouseButton(1))
        {
            MapToolManager.Instance.DespawnChild(gameObject);
        }
    }
}

/*
 * Exposes the completion popup's tween and OK button for other code to drive.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleCompletePopup : MonoBehaviour
{
    [SerializeField] PopupTween tween;
    [SerializeField] Button btnOK;

    public PopupTween Tween { get{return tween;}}
    public Button OkButton{get{return btnOK;}}
}

/*
 * GDPR consent popup view that exposes its toggle and buttons to outside code, swaps which OK
 * object is shown, fills header and footer text and sets the canvas sort order.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGDPRPopup : MonoBehaviour
{
    [SerializeField] Toggle _toggleAccept;
    [SerializeField] Button _btnAccpet;
    [SerializeField] Button _btnOK_On;
    [SerializeField] GameObject goButtonOK_On;
    [SerializeField] GameObject goButtonOK_Off;

    [SerializeField] Text txtHeaer;
    [SerializeField] Text txtFooter;

    [SerializeField] Button _btnPolicy;

    [SerializeField] Canvas canvas;


    public Toggle ToggleAccept { get { return _toggleAccept; } }
    public Button BtnAccept { get { return _btnAccpet; } }
    public Button BtnOK_On { get { return _btnOK_On; } }
    public Button BtnPolicy { get { return _btnPolicy; } }

    /// <summary>
    /// Exactly one of the two OK objects is active at a time; only the On one has an exposed
    /// button.
    /// </summary>
    public void SetActiveBtnOK(bool isOn)
    {
        goButtonOK_On.SetActive(isOn);
        goButtonOK_Off.SetActive(!isOn);
    }

    public void SetDesc(string descHeader, string descFooter)
    {
        // Null or empty text leaves the current label unchanged.
        if(!string.IsNullOrEmpty(descHeader))
            txtHeaer.text = descHeader;

        if(!string.IsNullOrEmpty(descFooter))
            txtFooter.text = descFooter;
    }

    public void SetOrderInLayer(int order)
    {
        canvas.sortingOrder = order;
    }
}

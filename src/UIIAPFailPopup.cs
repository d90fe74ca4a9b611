/*
 * Failed-purchase popup view exposing its description text and OK and close buttons to callers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIAPFailPopup : MonoBehaviour
{
    [SerializeField] Text txtDesc;

    [SerializeField] Button _btnOK;
    [SerializeField] Button _btnClose;


    public Text Desc { get { return txtDesc; } }

    public Button BtnOK {get{ return _btnOK; } }

    public Button BtnClose {get{ return _btnClose; } }
}

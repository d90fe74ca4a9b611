/*
 * Free package card with its own buy button, separate from UIEventSalePackageBase; setters write
 * medal count and UnlimitLifeHour text as given.
 */
using UnityEngine;
using UnityEngine.UI;



public class UIEventSaleFreePackage : MonoBehaviour
{
    [SerializeField] Button btnBuy;
    [SerializeField] Text txtMedalCount;
    [SerializeField] Text txtUnlimitLifeHour;

    public Button BuyButton {get{return btnBuy;}}

    public void SetMedalCount(string price)
    {
        txtMedalCount.text = price;
    }

    public void SetUnlimitLifeHour(string txt)
    {
        txtUnlimitLifeHour.text = txt;
    }
}

/*
 * Coin sale card that adds original price, sale price and UnlimitLifeHour labels to the base card;
 * each setter writes its string as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleCoinPackage : UIEventSalePackageBase
{
    [SerializeField] Text txtOriginalPrice;
    [SerializeField] Text txtSalePrice;
    [SerializeField] Text txtUnlimitLifeHour;

    public void SetOriginalPrice(string price)
    {
        txtOriginalPrice.text = price;
    }

    public void SetSalePrice(string price)
    {
        txtSalePrice.text = price;
    }

    public void SetUnlimitLifeHour(string txt)
    {
        txtUnlimitLifeHour.text = txt;
    }
}

/*
 * Shared base for sale package cards: buy button, sale tag visibility, sale rate text and coin
 * count; subclasses add their own labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSalePackageBase : MonoBehaviour
{
    [Header("Base")]
    [SerializeField] Button btnBuy;
    [SerializeField] GameObject goSaleTag;
    [SerializeField] Text txtSaleRate;
    [SerializeField] Text txtCoinCount;

    public Button BuyButton{get{return btnBuy;}}

    public void SetActiveSaleTag(bool bActive)
    {
        goSaleTag.SetActive(bActive);
    }

    public void SetSaleRate(string rate)
    {
        txtSaleRate.text = rate;
    }

    public void SetCoinCount(int count)
    {
        // Plain integer text, e.g. 1500 shows as "1500".
        txtCoinCount.text = count.ToString();
    }
}

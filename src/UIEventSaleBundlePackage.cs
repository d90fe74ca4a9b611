/*
 * Bundle sale card that adds a price label, package icon and indexed image-and-text item rows to
 * the base card's buy button and sale tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleBundlePackage : UIEventSalePackageBase
{
    [SerializeField] Text txtPrice;
    [SerializeField] Image imgPackageIcon;

    [SerializeField] List<UIImageTextPair> listItems;

    public void SetPrice(string price)
    {
        txtPrice.text = price;
    }

    public void SetPackageIcon(Sprite newSprite)
    {
        imgPackageIcon.sprite = newSprite;
    }

    public void SetActiveItem(int idxItem, bool bActive)
    {
        // Out-of-range indices are ignored, e.g. index 5 with four rows does nothing.
        if(idxItem < 0 || listItems.Count <= idxItem)
            return;

        listItems[idxItem].gameObject.SetActive(bActive);
    }

    public void SetItemImageText(int idxItem, Sprite sprite, string txt)
    {
        // Same bounds check, so extra items from the caller are dropped.
        if(idxItem < 0 || listItems.Count <= idxItem)
            return;
      
        listItems[idxItem].Init(sprite, txt);
    }
}

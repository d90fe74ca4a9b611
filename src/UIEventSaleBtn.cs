/*
 * Sale event button that exposes its Button, shows or hides the whole object, swaps the background
 * texture and sets the remaining-time text as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventSaleBtn : MonoBehaviour
{
    [SerializeField]
    Button btn;
    [SerializeField]
    RawImage imgBG;
    [SerializeField]
    Text txtRemainTime;

    public void SetActive(bool bActive)
    {
        gameObject.SetActive(bActive);        
    }

    public Button Btn { get { return btn; } }

    /// <summary>
    /// SetNativeSize resizes the image to the new texture's pixel size.
    /// </summary>
    public void SetBGImage(Texture newImage)
    {
        imgBG.texture = newImage;
        imgBG.SetNativeSize();
    }

    public void SetRemainTime( string txt)
    {
        txtRemainTime.text = txt;
    }
}

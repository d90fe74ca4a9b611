/*
 * Event sale popup view holding the tween, close button, remaining-time text, background and title
 * textures, plus index-based access to slot pivots and completion marks. Index lookups return null
 * or do nothing when out of range, so callers may ask for more entries than the inspector lists
 * hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventSalePopup : MonoBehaviour
{
    [SerializeField] PopupTween tween;
    [SerializeField] Button btnClose;
    
    [SerializeField] Text txtReaminTime;
    [SerializeField] RawImage imgBG;

    [SerializeField] RawImage imgTitle;

    [SerializeField] List<Transform> listSlots;

    [SerializeField] List<GameObject> listCompleteMark;
    [SerializeField] List<Transform> listPivotCompleteMark;

    public PopupTween Tween { get{return tween;}}
    public Button CloseButton{get{return btnClose;}}

    public void SetReaminTime(string txt)
    {
        txtReaminTime.text = txt;
    }

    public void SetBGImage(Texture newImage)
    {
        imgBG.texture = newImage;
    }

    public void SetTitleImage(Texture newImage)
    {
        imgTitle.texture = newImage;
    }

    public Transform PivotSlot(int index)
    {
        // Out-of-range indices give null, which callers must check before use.
        if(index < 0 || listSlots.Count <= index)
            return null;

        return listSlots[index];
    }


    /// <summary>
    /// 패키지가 없는경우 디폴트 화면을 보여주기 위함
    /// </summary>
    public void ShowBG()
    {
        // Hides every slot pivot, leaving background and title; nothing in this class shows them
        // again.
        for(int i=0; i < listSlots.Count;i++)
        {
            listSlots[i].gameObject.SetActive(false);
        }
    }

    public void SetActiveComplteMark(int index, bool bActive)
    {
        // listCompleteMark and listPivotCompleteMark are checked separately, so their lengths may
        // differ.
        if(index < 0 || listCompleteMark.Count <= index)
            return;

        listCompleteMark[index].SetActive(bActive);
    }

    public Transform PivotComplteMark(int index)
    {
        if(index < 0 || listPivotCompleteMark.Count <= index)
            return null;

        return listPivotCompleteMark[index];
    }
}

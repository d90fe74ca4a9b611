/*
 * Notice popup filled from a NoticeInfo_Json with localized title, subtitle and description and up
 * to three reward slots, plus a separately supplied texture and loading indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINoticePopup : MonoBehaviour
{
    [SerializeField] Text txtTitle;
    [SerializeField] Text txtSubTitle;
    [SerializeField] Text txtDesc;
    [SerializeField] RawImage rawImage;
    [SerializeField] Button btnOK;
    [SerializeField] GameObject goLoading;

    [SerializeField] List<UINoticeSlot> listSlots = new List<UINoticeSlot>();

    public Button BtnOK { get { return btnOK; } }

    /// <summary>
    /// Fonts are updated before text so the locale font applies; listSlots needs at least three
    /// entries, and a reward id of 0 hides that slot.
    /// </summary>
    public void SetupUI(ref NoticeInfo_Json info)
    {
        Singleton<LocaleManager>.Instance.UpdateFont(txtTitle);
        Singleton<LocaleManager>.Instance.UpdateFont(txtSubTitle);
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);

        txtTitle.text = Singleton<LocaleManager>.Instance.GetStr(info.top_title);
        txtSubTitle.text = Singleton<LocaleManager>.Instance.GetStr(info.desc_title);
        txtDesc.text = Singleton<LocaleManager>.Instance.GetStr(info.desc);

        listSlots[0].Setup(info.reward_1, info.reward_1_num);
        listSlots[1].Setup(info.reward_2, info.reward_2_num);
        listSlots[2].Setup(info.reward_3, info.reward_3_num);
    }

    public void SetTexture(Texture2D texture)
    {
        rawImage.texture = texture;
    }

    public void SetActiveLoading(bool bActive)
    {
        goLoading.SetActive(bActive);
    }

    public void RefreshTexture()
    {
        // Clears the image; SetTexture assigns a new one.
        rawImage.texture = null;
    }
}

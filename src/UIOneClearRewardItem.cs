/*
 * One-clear reward entry: a booster icon chosen by 1-based id, an "x"-prefixed count, and a glow
 * effect object that can be shown or switched to its idle state.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 원클리어 보상요소 GUI
/// </summary>
public class UIOneClearRewardItem : MonoBehaviour
{
    [SerializeField] Animator animatorGlowFX;
    [SerializeField] Image imgIcon;
    [SerializeField] Text txtCount;

   
    public void SetActiveGlow(bool bActive)
    {
        animatorGlowFX.gameObject.SetActive(bActive);
    }

    public void SetActiveGlowIdle()
    {
        SetActiveGlow(true);
        // The IDLE parameter is set one Update frame after the glow object is activated, through
        // UniRx, not in the same call.
        Observable.NextFrame(FrameCountType.Update).Do(_ => animatorGlowFX.SetBool("IDLE",true)).Subscribe();
    }
    

    public void SetIcon(int id)
    {
        // id is 1-based, so id 1 uses BoosterItemImage[0].
        imgIcon.sprite = Singleton<ImageManager>.Instance.BoosterItemImage[id - 1];
    }

    public void SetCount(int count)
    {
        txtCount.text = string.Format("x{0}", count);
    }
}

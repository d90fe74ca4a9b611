/*
 * One-clear popup view with a progress slider, its curve, remaining time and three step reward
 * slots that can play step-up or stay effects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIOneClearPopup : MonoBehaviour
{
    [SerializeField] Button btnOK;
    [SerializeField] Button btnClose;
    [SerializeField] Slider slider;
    [SerializeField] AnimationCurve curveSlider;
    [SerializeField] UIOneClearSlot[] stepSlots;
    [SerializeField] Text txtRemain;



    public Button BtnOK { get { return btnOK; } }
    public Button BtnClose { get { return btnClose; } }
    public void SetSliderValue(float value)
    {
        slider.value = value;
    }

    /// <summary>
    /// step is 1-based; step 1 uses stepSlots[0].
    /// </summary>
    public void ActiveStepUpFX(int step)
    {
        stepSlots[step - 1].ActivateStepUpFX();
    }

    public void ActiveStayFX(int step)
    {
        stepSlots[step-1].ActiveStayFX();
    }

    public void SetRemainTime(int sec)
    {
        txtRemain.text = GameUtils.SecToDHMS(sec);
    }

    /// <summary>
    /// Exposes the inspector curve; SetSliderValue itself applies values directly.
    /// </summary>
    public AnimationCurve CurveSilder {get{return curveSlider;}}

    /// <summary>
    /// For steps 1 to 3, finds the first rewardInfo entry with that step and passes it to slot i; a
    /// missing step logs an error and leaves its slot untouched while the others continue, and
    /// stepSlots needs at least three entries.
    /// </summary>
    public void Initialize()
    {
        int step = 0;

        for (int i = 0; i < 3; i++)
        {
            step = (i + 1);

            var matchedInfo = GameGlobalData.oneClearInfo.rewardInfo.FirstOrDefault(info => info.step == step);

            if (matchedInfo == null)
            {
                Debug.LogErrorFormat("[Error] OneClearPopup step{0} reward information not found!!", step);
                continue;
            }

            stepSlots[i].Initialize(ref matchedInfo);

        }



    }
}

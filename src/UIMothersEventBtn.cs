/*
 * Mother's event button that exposes its Button, shows one tier image and formats the remaining
 * seconds as minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMothersEventBtn : MonoBehaviour
{
    [SerializeField]
    Button btnMothersEvent;
    [SerializeField]
    Image[] aryTierImage = null;
    [SerializeField]
    Text txtRemainTime;

    public Button BtnMothersEvent { get { return btnMothersEvent; } }

    /// <summary>
    /// Tier is 1-based, so tier 2 shows only aryTierImage[1]. A tier outside 1 to Length hides
    /// every image.
    /// </summary>
    public void SetTier(int tier)
    {
        int nTier = tier - 1;

        for (int i = 0; i < aryTierImage.Length; i++)
        {
            aryTierImage[i].gameObject.SetActive(i == nTier ? true : false);
        }
    }

    public void SetRemainTime(int sec)
    {
        txtRemainTime.text = GameUtils.SecToMinSec(sec);
    }

}

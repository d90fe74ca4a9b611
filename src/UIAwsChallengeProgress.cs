/*
 * Groups the challenge progress screen: one progress row per tier, an OK button exposed to
 * callers, and a label for remaining time.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtensionHelper;

// AWS 진행상황 UI
public class UIAwsChallengeProgress : MonoBehaviour
{
    #region fields
    [SerializeField] private Button btnOK;
    [Header("Level 30")]
    public UIAwsChallengeProgressRow rowLv30;
    [Header("Level 100")]
    public UIAwsChallengeProgressRow rowLv100;
    [Header("Treasure")]
    public UIAwsChallengeProgressRow rowTreasure;
    [SerializeField] private Text txtRemainTime;
    #endregion

    public Button uiBtnOK{ get { return btnOK; } }


    /// <summary>
    /// The text is shown exactly as given, so the caller does the time formatting.
    /// </summary>
    public void SetRemainTime(string txtTime)
    {
        txtRemainTime.text = txtTime;
    }

}

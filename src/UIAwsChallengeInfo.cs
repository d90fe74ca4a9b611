/*
 * Shows a description panel and a sold-out marker for each of three challenge tiers, each toggled
 * on its own by the caller. The OK button is exposed for outside wiring, and the sold-out setters
 * also write the new state to the Unity log.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// AWS Screen (Progress/Info/Descript)
/// </summary>
public class UIAwsChallengeInfo : MonoBehaviour
{
    [SerializeField] private GameObject goDesc30Lv;
    [SerializeField] private GameObject goDesc100Lv;
    [SerializeField] private GameObject goDescTreasure;
    [SerializeField] private GameObject goSoldoutLv30;
    [SerializeField] private GameObject goSoldoutLv100;
    [SerializeField] private GameObject goSoldoutLvTreasure;
    [SerializeField] private Button btnOK;
    public Button uiBtnOK{ get { return btnOK; } }

    /// <summary>
    /// Description and sold-out objects are separate, so showing one tier's description does not
    /// hide another's.
    /// </summary>
    public void SetActiveDescLv30(bool bActive)
    {
        SetActiveGO(goDesc30Lv, bActive);
    }
    public void SetActiveDescLv100(bool bActive)
    {
        SetActiveGO(goDesc100Lv, bActive);
    }
    public void SetActiveDescTreasure(bool bActive)
    {
        SetActiveGO(goDescTreasure, bActive);
    }
    public void SetActiveSoldoutLv30(bool bActive)
    {
        Debug.Log("LV30 Soldout : " + bActive);
        SetActiveGO(goSoldoutLv30, bActive);
    }
    public void SetActiveSoldoutLv100(bool bActive)
    {
        Debug.Log("Lv100 Soldout : " + bActive);
        SetActiveGO(goSoldoutLv100, bActive);
    }
    public void SetActiveSoldoutTreasure(bool bActive)
    {
        Debug.Log("Treasure Soldout : " + bActive);
        SetActiveGO(goSoldoutLvTreasure, bActive);
    }

    /// <summary>
    /// Every setter goes through here, so an unassigned serialized object makes the call fail.
    /// </summary>
    private void SetActiveGO(GameObject go, bool bActive)
    {
        go.SetActive(bActive);
    }
}

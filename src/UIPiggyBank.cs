/*
 * Unity UI panel that shows a piggy bank coin count, hidden and with the full-piggy image off from
 * Awake. Callers show or hide it, write the count as "current/max", switch between the normal and
 * full frames, and read the coin pivot's world position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPiggyBank : MonoBehaviour {

    [SerializeField]
    private GameObject goPiggyFrame;

    [SerializeField]
    private Text txtPiggyCoin;

    [SerializeField]
    private GameObject goFullPiggy;

    [SerializeField]
    private GameObject goNormalFrame;

    [SerializeField]
    private GameObject goFullFrame;

    [SerializeField]
    private Transform coinPivot;

    void Awake() {

        SetActive(false);
        SetPiggy(false);
    }

    public void SetActive(bool bActive) {

        gameObject.SetActive(bActive);
    }

    public void SetPiggyCoin(int current, int max) {

        // For example, current 3 and max 10 display as "3/10".
        txtPiggyCoin.text = string.Format("{0}/{1}", current, max);
    }

    public void SetPiggy(bool isFull) {

        goFullPiggy.gameObject.SetActive(isFull);
    }

    public void SetRefuseCoin(bool active) {

        // The two frames always take opposite states, so exactly one of them is visible.
        goFullFrame.SetActive(active);
        goNormalFrame.SetActive(!active);
    }

    public Vector3 CoinPivotPosition {
        get {

            return coinPivot.position;
        }
    }
}

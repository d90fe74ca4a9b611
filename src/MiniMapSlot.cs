/*
 * Binds one minimap row to a stage number. It shows the gold and crystal counts out of 15 and sets
 * the current, locked and complete markers against the player's last stage. A tap is passed back
 * to MiniMap. The scroll rect re-calls Initialize when it reuses a row.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Com.LuisPedroFonseca.ProCamera2D.TopDownShooter;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapSlot : MonoBehaviour
{
	int stage;

	public Text txtStage;
	public Text txtGold;
    public Text txtCrystal;

    [SerializeField] GameObject goCurrentFrame;
    [SerializeField] GameObject goLockFrame;
    [SerializeField] GameObject goCompleteIcon;

    public void Initialize(int _stage, int gold, int cristal, int playerLastStage)
	{
		stage = _stage;

        StringBuilder sb = new StringBuilder(20);
        sb.Append(_stage);
        txtStage.text = sb.ToString();

        sb.Length = 0;
        sb.Append(gold)
        .Append("/15");
        txtGold.text = sb.ToString();

        sb.Length = 0;
        sb.Append(cristal)
        .Append("/15");
        txtCrystal.text = sb.ToString();

		// A row is locked when its stage is above the player's last stage; e.g. with last stage 3,
		// stage 4 is locked.
		bool isLock = playerLastStage < _stage;

		goCurrentFrame.SetActive(_stage == playerLastStage);
		goLockFrame.SetActive(isLock);
        // Complete only when all 15 levels have both trophies.
        goCompleteIcon.SetActive(gold == 15 && cristal == 15);
    }

    public void UpdateLocked(int playerLastStage)
    {
        // Only the lock frame is refreshed; the counts and current frame keep what Initialize set.
        bool isLock = playerLastStage < stage;
        goLockFrame.SetActive(isLock);
    }

	public void OnMoveToClick()
	{
        MiniMap.Instance.OnSlotMoveToClick(stage);
    }
}

/*
 * Shows one mission's progress in a panel and queues its animation steps on a DoSequencer. Each
 * step is a DoWait that advances only when its callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionProgressNotifier : MonoBehaviour {
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text txtDesc;
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Text txtProgress;

    private int earned;
    private int goal;

    [SerializeField]
    DoSequencer sequencer;

    public void Init(int missionType, int current, int _earned, int _goal) {
        earned = _earned;
        goal = _goal;

        txtDesc.text = missionType.ToString();
        // The slider takes the fraction of the goal, so 3 of 10 gives 0.3.
        slider.value = ((float)current / goal);
        txtProgress.text = string.Format("{0}/{1}", current, goal);
    }

    public void ShowNotifier(System.Action OnComplete) {
        // Steps run in the order added: slide in first, then update progress.
        sequencer.Add(new DoWait((OnFinished) => {
            SlideIn(OnFinished);
        }));

        sequencer.Add(new DoWait((OnFinished) => {
            ProgressUpdate(OnFinished);
        }));
    }

    void SlideIn(System.Action OnFinished) {
    }

    void ProgressUpdate(System.Action OnFinished) {
    }
}

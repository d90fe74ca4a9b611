/*
 * Animates a popup's opening and closing with DOTween. ShowPopup runs a coroutine that first
 * collapses the buttons and close button to a tiny scale, shrinks the background and parks the
 * friend list below its resting place. It then grows the background, slides both slides to x = 0
 * and pops the buttons in one after another. ShowPopupimmediate sets the same open scales and
 * positions without sound or waiting. ClosePopup slides the slides outward and scales the
 * background to zero, then invokes the callback once its tweens have had time to finish.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class PopupTween : MonoBehaviour {

    /// <summary>
    /// Every reference below is optional, because each step checks for null, so any object can be
    /// left unassigned in the Inspector.
    /// </summary>
    public GameObject MainBG = default;
    public GameObject Button1 = default;
    public GameObject Button2 = default;
    public GameObject Button3 = default;
    public GameObject Button4 = default;
    public GameObject Button5 = default;
    public GameObject FriendList = default;
    public GameObject slide1 = default;
    public GameObject slide2 = default;
    public GameObject CloseButton = default;

    public void ShowPopup(System.Action OnComplete) {
        StartCoroutine(ShowTweenStart(OnComplete));
    }

    public void ShowPopupimmediate(System.Action OnComplete) {
        if (MainBG != null) {
            MainBG.transform.localScale = new Vector3(1, 1, 1);
        }
        if (slide1 != null) {
            // A zero duration sends the slide to x = 0, the same end point the animated open uses.
            slide1.transform.DOLocalMoveX(0, 0);
        }
        if (slide2 != null) {
            slide2.transform.DOLocalMoveX(0, 0);
        }
        if (Button1 != null) {
            Button1.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button2 != null) {
            Button2.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button3 != null) {
            Button3.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button4 != null) {
            Button4.transform.localScale = new Vector3(1, 1, 1);
        }
        if (Button5 != null) {
            Button5.transform.localScale = new Vector3(1, 1, 1);
        }
        if (FriendList != null) {
            // In both open paths the friend list stays hidden while
            // GameGlobalData.isChampLeagueLevel is true, and is otherwise shown and brought back
            // to anchor (0, 0).
            if (GameGlobalData.isChampLeagueLevel) {
                FriendList.SetActive(false);
            } else {
                FriendList.SetActive(true);
                FriendList.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0);
            }
        }
        if (CloseButton != null) {
            CloseButton.transform.localScale = new Vector3(1, 1, 1);
        }
        // The callback runs before this method returns, unlike ShowPopup, where it runs later from
        // the coroutine.
        if (OnComplete != null) {
            OnComplete();
        }
    }

    /// <summary>
    /// The waits add up to 0.20 s, so OnComplete fires while the 0.5 s and 1.0 s tweens are still
    /// running. Callers must not assume the popup has finished animating.
    /// </summary>
    IEnumerator ShowTweenStart(System.Action OnComplete) {
        AudioManager.PlayEffect(SoundCommon.POPUP_OPEN);
        if (Button1 != null) {
            // Starting at 0.01 lets the later DOScale(1) grow each button into view.
            Button1.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button2 != null) {
            Button2.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button3 != null) {
            Button3.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button4 != null) {
            Button4.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (Button5 != null) {
            Button5.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (FriendList != null) {
            // The list starts 300 units below its rest anchor and is tweened back up over 1 s.
            FriendList.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300);
            FriendList.SetActive(false);
        }
        if (MainBG != null) {
            MainBG.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
        if (CloseButton != null) {
            CloseButton.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }
        if (MainBG != null) {
            MainBG.transform.localPosition = new Vector3(0, 0.01f, 0.01f);
        }
        if (MainBG != null) {
            MainBG.transform.DOScale(1, 0.5f).SetEase(Ease.OutExpo);
        }
        // No start position is set for the slides, so they tween from wherever they are, for
        // example ±10 after a close.
        if (slide1 != null) {
            slide1.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutQuart);
        }
        if (slide2 != null) {
            slide2.transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutQuart);
        }

        // The waits shrink from 0.05 s to 0.02 s. The buttons therefore start popping at 0.05,
        // 0.10, 0.14, 0.17 and 0.19 s, and the close button at 0.20 s.
        yield return new WaitForSeconds(0.05f);
        if (Button1 != null) {
            Button1.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }
        yield return new WaitForSeconds(0.05f);
        if (Button2 != null) {
            Button2.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }
        yield return new WaitForSeconds(0.04f);
        if (Button3 != null) {
            Button3.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }
        yield return new WaitForSeconds(0.03f);
        if (Button4 != null) {
            Button4.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }
        yield return new WaitForSeconds(0.02f);
        if (Button5 != null) {
            Button5.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }
        if (FriendList != null) {
            if (GameGlobalData.isChampLeagueLevel) {
                FriendList.SetActive(false);
            } else {
                FriendList.SetActive(true);
                FriendList.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 1.0f).SetEase(Ease.OutQuart);
            }
        }

        yield return new WaitForSeconds(0.01f);
        if (CloseButton != null) {
            CloseButton.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
        }

        if (OnComplete != null) {
            OnComplete();
        }
    }
    public void ClosePopup(System.Action OnComplete) {
        // The coroutine plays its own close sound as well, so two effects play.
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLOSE_CLICK);
        StartCoroutine(ShowTweenClose(OnComplete));
    }
    IEnumerator ShowTweenClose(System.Action OnComplete) {
        AudioManager.PlayEffect(SoundCommon.POPUP_CLOSE);
        if (FriendList != null) {
            FriendList.SetActive(false);
        }
        if (slide1 != null) {
            slide1.transform.DOLocalMoveX(10, 0.5f).SetEase(Ease.InQuart);
        }
        if (slide2 != null) {
            slide2.transform.DOLocalMoveX(-10, 0.5f).SetEase(Ease.InQuart);
        }
        if (MainBG != null) {
            // The background scales to zero in 0.2 s, and InBack makes it overshoot slightly
            // before shrinking.
            MainBG.transform.DOScale(0, 0.2f).SetEase(Ease.InBack);
        }
        // When neither slide is assigned, OnComplete fires here after the 0.2 s background tween.
        // Otherwise the method waits another 0.3 s so the 0.5 s slides can finish. Either way a
        // non-null callback is invoked exactly once.
        yield return new WaitForSeconds(0.2f);
        if (OnComplete != null) {
            if (slide1 == null && slide2 == null) {
                OnComplete();
            }
        }
        yield return new WaitForSeconds(0.3f);
        if (OnComplete != null) {
            if (slide1 != null || slide2 != null) {
                OnComplete();
            }
        }
    }

}

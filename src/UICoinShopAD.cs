/*
 * Runs the ad-offer panel of a coin shop. Its buttons call two Action callbacks set by the owner,
 * and the ad button flips between a text label and a loading spinner. The spinner is turned by a
 * coroutine that is started and stopped through one stored handle, and Init localizes the
 * description with the ad coin reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UICoinShopAD : MonoBehaviour
{
	public Action NotificationShowADClicked;		//show ad button was clicked
	public Action NotificationCloseClicked;			//close button was clicked

	public Button btnAD;
	public GameObject goText;
	public Transform loadingImage;
    public Text txtDesc;

    Coroutine coroutineLoading = null;
    public float rotateSpeed = 90.0f;

	public void Init()
	{
		Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);

		// The localized string is a format string, and the reward amount fills {0}.
		txtDesc.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_RewardAd_Quest_Medal"), GameGlobalData.ad_coin_reward);
	}

	public void OnShowADButtonClick()
	{
		if (NotificationShowADClicked != null)
		{
			NotificationShowADClicked();
		}
	}

	public void OnCloseButtonClicked()
	{
		if (NotificationCloseClicked != null) 
		{
			NotificationCloseClicked();
		}
	}

	/// <summary>
	/// Inactive swaps the label for the spinner but does not start rotation; ShowLoadingImage does
	/// that.
	/// </summary>
	public void SetADButtonActive(bool bActive)
	{
		btnAD.interactable = bActive;
		goText.SetActive(bActive);
		loadingImage.gameObject.SetActive(!bActive);
	}

	public void ShowLoadingImage()
	{
		// The stored handle keeps a second coroutine from starting and doubling the spin speed.
		if (coroutineLoading == null)
		{
			coroutineLoading = StartCoroutine(loading());
		}	
	}

    IEnumerator loading()
    {
        while (true)
        {
            yield return null;
            // rotateSpeed is in degrees per second around Z, so at 90 and 60 fps each frame turns
            // 1.5 degrees.
            loadingImage.Rotate(0, 0, Time.deltaTime * rotateSpeed);
        }
    }

    public void StopLoadingImage()
    {
        if (coroutineLoading != null)
        {
            StopCoroutine(coroutineLoading);
            // Clearing the handle lets ShowLoadingImage start the spinner again later.
            coroutineLoading = null;
        }
    }
}

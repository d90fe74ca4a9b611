/*
 * Runs the share button. On click it checks connectivity, shows the loading overlay and starts a
 * coroutine that loads a bundled JPEG and passes it to NativeShareManager. OnShareCompleted hides
 * the overlay, and if the share went through while the share reward is still claimable, it queues
 * popups and turns the result into Claimed. Every path ends by handing a SharingResult to
 * afterSharingAction, which the owner sets through SetAfterSharingAction. OnEnable hides the coin
 * icon and, once the reward is no longer claimable, shifts the label right.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;


public class UIShareButton : MonoBehaviour
{
	/// <summary>
	/// Receives the final result; OnShareCompleted logs an error if it is still null.
	/// </summary>
	private System.Action<NativeShare.SharingResult> afterSharingAction;

	private Transform iconCoin;
	private Transform textShare;
	private Vector3 v3TextPosOrigin;
	private bool isMoved = false;

	public UIShareButton()
	{
		
	}        

	public void SetAfterSharingAction(System.Action<NativeShare.SharingResult> action)
	{
		afterSharingAction = action;
	}

	#region MonoBehaviour
	void Awake()
	{
		Transform icon_share_IOS = this.transform.Find("Icon_share_IOS");
		Transform icon_share_AOS = this.transform.Find("Icon_share_AOS");
		iconCoin = this.transform.Find("Icon_coin");
		textShare = this.transform.Find("Text_share");
		// Kept so OnEnable offsets the label from its original place rather than from an already
		// moved one.
		v3TextPosOrigin = textShare.localPosition;

		Button btn = this.GetComponent<Button>();
		btn.onClick.AddListener(OnClickShareButton);

		icon_share_IOS.gameObject.SetActive(false);
		// Only the Android share icon is ever shown.
		icon_share_AOS.gameObject.SetActive(true);

		/* 클레임 완료 상태면, 텍스트 14자 이상일 시 좌우 여백이 동일하지 않기에 위치 조정 필요. */
		
	}

	private void OnEnable()
	{
		if (iconCoin != null)
			iconCoin.gameObject.SetActive(false);

		if (!Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward())
		{
			if (iconCoin != null)
				iconCoin.gameObject.SetActive(false);

			// isMoved makes the 25-unit shift happen once, so enabling the button again does not
			// keep pushing the label right.
			if (textShare != null && isMoved == false)
			{
				textShare.localPosition = v3TextPosOrigin + new Vector3(25, 0, 0);
				isMoved = true;
			}
		}
		
	}
	#endregion MonoBehaviour

	/// <summary>
	/// 로컬 이미지를 불러오도록 한다.
	/// </summary>	
	public void OnClickShareButton()
	{
		// 인터넷 연결 상태 체크
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// 인터넷 연결 체크
			POPUP_DEFINE.Add(POPUP_DEFINE.E_POPUP.NETWORK_1);

			// When offline, the share is never attempted and the owner gets ERROR at once, with no
			// loading overlay shown.
			if (afterSharingAction != null)
				afterSharingAction(NativeShare.SharingResult.ERROR);

			return;
		}

		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("1. Share Button Click");
		StartCoroutine(loadImageAndShare());

    }

	private IEnumerator loadImageAndShare()
	{
		string path = string.Empty;

        // A jar:file URL into the assets folder of the archive at Application.dataPath, which is
        // the form Android uses for files packed in the APK.
        path = "jar:file://" + Application.dataPath + "!/assets";

        string fullPath = System.IO.Path.Combine(path, "ShareImage1.jpg");

        /* WWW 클래스를 통해 불러오는 방법 */
        using (WWW www = new WWW(fullPath))
        {
            // 비동기로 jpg를 가져옴.
            do
            {
                // Polls once per frame until the WWW request finishes.
                yield return null;
            } while (!www.isDone);

            // Load failures report InternalError through OnShareCompleted, which also hides the
            // loading overlay.
            if (www.error != null)
            {
                // Error
                OnShareCompleted(NativeShare.SharingResult.InternalError);
                yield break;
            }
            if (www.texture == null)
            {
                // Error
                OnShareCompleted(NativeShare.SharingResult.InternalError);
                yield break;
            }

            // 공유 시작
            Singleton<NativeShareManager>.Instance.ShareTexture(OnShareCompleted, www.texture, "Common_Title_Share_Function_Normal_01", "Common_Description_Share_Function_Normal_01");
        }
    }

	private void OnShareCompleted(NativeShare.SharingResult ret)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

		Debug.LogFormat("호출 결과 : {0}", ret);

		// Read before anything is granted; true means this share is the one that earns the reward.
		bool isJustShared = Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward();
		if (ret == NativeShare.SharingResult.ShowDialog || ret == NativeShare.SharingResult.Shared)
		{
			if (isJustShared == true)
			{
                Singleton<FacebookManager>.Instance.HardwareShareAppEvent("4. Share Completed");


                Debug.Log("공유 성공");
				
				// Puts the current popup back in the queue so it shows again after the share
				// reward, queued on top, except for the take-photo test popup.
				if (POPUP_DEFINE.POPUP_STATE != POPUP_DEFINE.E_POPUP.NONE)
				{
					if (POPUP_DEFINE.POPUP_STATE != POPUP_DEFINE.E_POPUP.TEST_POPUP_TAKEPHOTO)
					{
						POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_STATE);
					}
				}
				POPUP_DEFINE.Add(78);
				
				// Claimed replaces ShowDialog or Shared so the owner can tell the reward case
				// apart; any other result passes through unchanged.
				ret = NativeShare.SharingResult.Claimed;
			}
		}

		
		if (afterSharingAction != null)
			afterSharingAction(ret);
		else
			Debug.LogError("afterSharingAction == null");
	}
}

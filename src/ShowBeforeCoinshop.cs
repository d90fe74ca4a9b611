using System.Collections.Generic;

/// <summary>
/// Offers that open before the coin shop. When the shop is asked for (id 3) while one of them is
/// registered for the current scene, they are queued first and the shop is queued again under
/// them; the second request opens the shop.
/// </summary>
public class ShowBeforeCoinshop
{
	private Dictionary<int, USE_POPUP_TYPE> popups = new Dictionary<int, USE_POPUP_TYPE>();

	public bool IsBeforePopupsPushed { get; private set; }

	public void AddPopup(int popupID, USE_POPUP_TYPE type)
	{
		popups[popupID] = type;
	}

	public void RemovePopup(int popupID)
	{
		popups.Remove(popupID);
	}

	public bool IsExist(int popupID)
	{
		return popups.ContainsKey(popupID);
	}

	public bool IsBeforePopupExist()
	{
		foreach (KeyValuePair<int, USE_POPUP_TYPE> popup in popups)
		{
			if (IsForThisScene(popup.Value))
			{
				return true;
			}
		}
		return false;
	}

	public void PushBeforePopups()
	{
		IsBeforePopupsPushed = true;
		POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
		foreach (KeyValuePair<int, USE_POPUP_TYPE> popup in popups)
		{
			if (IsForThisScene(popup.Value))
			{
				POPUP_DEFINE.Add(popup.Key);
			}
		}
	}

	public void ResetPushBeforePopupFlag()
	{
		IsBeforePopupsPushed = false;
	}

	private static bool IsForThisScene(USE_POPUP_TYPE type)
	{
		return type == USE_POPUP_TYPE.ALL || GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE;
	}
}

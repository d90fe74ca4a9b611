/*
 * Buys coin-priced items and lives, fetches the current coin sale, and decides when to queue the
 * starter-package popup, all through batched JSON commands sent with ServerProxy. A purchase first
 * stores its ids, the current coin balance and a fresh GUID hash in NetworkManager fields. Its
 * response handler then reads those fields to apply the returned user info and items, work out the
 * coins spent for the Facebook app events, and tell whichever popup is open whether the purchase
 * succeeded. Each hash is cleared when its response or failure arrives, so one purchase of each
 * kind is tracked at a time. The starter-pack checks only read the cached package list and user
 * info; they add popup id 39 to a queue and send no request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BestHTTP;
using Firebase.Analytics;
using System.Linq;

public partial class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Sends an item purchase together with user_info and user_item refresh commands in one batch.
    /// The handler in CallforItemBuyByBestHTTP reads buyId, buyBundleId, diffItemCoin and
    /// itemBuyHash, so these must be set before the request goes out.
    /// </summary>
    public void ItemBuy(int iid, int bundleId, string buyType = "normal")
    {
        // The loading animation stays up until the success or failure handler hides it.
        ShowLoadingAnimation(true, true);
        buyId = iid;
        buyBundleId = bundleId;
        // For iid 1 (Move +5), the spend event, the move5 counter and the in-game use records are
        // updated here, before the server answers, so they run even if the purchase later fails.
        if (iid == 1)
        {
            Singleton<FacebookManager>.Instance.SendAppEventItemSpend("OutOfMove plus 5");
            GameGlobalData.move5ItemCount++;

            Singleton<GamePlay>.Instance.IngameItemUseList.Add("Move +5");
            GameGlobalData.AddItemUseHistory(ITEM_USE_HISTORY_TYPE.MOVE_PACK);
        }

        // Coin balance before the purchase. The handler subtracts the balance after SetUserInfo
        // from it to get the coins spent, e.g. 1200 before and 1100 after gives 100.
        diffItemCoin = Singleton<NetworkManager>.Instance.userInfo.coin;

        // Command 0 of the batch; the handler expects its reply at list index 0.
        JSONObject json = new JSONObject();
        json.AddField("cmd", "item_buy");
        json.AddField("id", 0);

        JSONObject json_0 = new JSONObject();
        // Device, version and CAUID fields are added only when the stored CAUID is neither "none"
        // nor "off". The same guard is repeated for every command built in this file.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref json_0);
        }
        json_0.AddField("iid", iid);
        json_0.AddField("bundle_id", bundleId);
        // Sent as the string "1" or "0" rather than a number; the crystal flag below uses the same
        // form.
        json_0.AddField("champ", GameGlobalData.isChampLeagueLevel ? "1" : "0");
        json_0.AddField("buy_type", buyType);

        // The crystal flag is added only for iids 2 to 5, the in-game items that the handler maps
        // to purchase-history slots 0 to 3.
        if (iid == 2 || iid == 3 || iid == 4 || iid == 5)
            json_0.AddField("crystal", GameGlobalData.isChallenge ? "1" : "0");

        // A new GUID per purchase, kept in itemBuyHash. The handler checks whether it is empty
        // when result_code is 0, and both handlers reset it to empty.
        itemBuyHash = Guid.NewGuid().ToString();
        json_0.AddField("hash", itemBuyHash);

        // Uses the level being played if there is one; with NowPlayLevel 0 the user's saved
        // game_level is sent instead.
        if (GameGlobalData.NowPlayLevel != 0)
            json_0.AddField("gid", GameGlobalData.NowPlayLevel);
        else
            json_0.AddField("gid", userInfo.game_level);

        json.AddField("params", json_0);

        // Command 1 asks for user_info, so the handler can refresh the coin balance used in the
        // spend calculation.
        JSONObject json_1 = new JSONObject();
        json_1.AddField("cmd", "user_info");
        json_1.AddField("id", 1);
        JSONObject userinfo_params = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userinfo_params);
        }
        json_1.AddField("params", userinfo_params);

        // Command 2 asks for user_item, whose result replaces userInfo.myItemList in the handler.
        JSONObject json_2 = new JSONObject();
        json_2.AddField("cmd", "user_item");
        json_2.AddField("id", 2);
        JSONObject useritem_params = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref useritem_params);
        }
        json_2.AddField("params", useritem_params);

        // The three commands go into one JSON array, sent as a single message, in id order 0, 1,
        // 2.
        JSONObject jsonAll = new JSONObject();
        jsonAll.Add(json);
        jsonAll.Add(json_1);
        jsonAll.Add(json_2);

        // When offline data is waiting, it is synced first and the purchase is sent only from the
        // sync callback. The callback ignores the sync result.
        if (Singleton<OfflineDataManager>.Instance.IsOfflineDataExist())
        {
            tempItemBuy = jsonAll.ToString();
            Debug.LogError("[Sync] BuyItem");
            // The callback reads the tempItemBuy field when the sync finishes, so it sends
            // whatever string that field holds at that moment.
            Singleton<OfflineDataManager>.Instance.SyncOfflineData((result) =>
            {
                CallforItemBuyByBestHTTP(tempItemBuy);
            }, null);
        }
        else
            CallforItemBuyByBestHTTP(jsonAll.ToString());
    }

    /// <summary>
    /// Sends the batched purchase and handles the reply. On success it applies user info and items,
    /// sends coin-spend events by item and bundle, updates local purchase history and notifies the
    /// open popup. On failure it only clears the hash and tells the shop popup.
    /// </summary>
    private void CallforItemBuyByBestHTTP(string message)
    {
        ServerProxy server = new ServerProxy();
        server.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry,
                    Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
                (response, cmd, retry) =>
                {
                    Debug.Log("CallforItemBuyByBestHTTP : " + response.DataAsText);

                    JSONObject jsonObject = new JSONObject(response.DataAsText);
                    // Starts at 1, which the popup code below treats as success. It becomes 0 only
                    // when the server returns result_code 0 while itemBuyHash is empty.
                    int resultCode = 1;

                    // A null parse or a missing list is reported through SendJsonError or
                    // SendJsonListError. The rest of the handler still runs, so the analytics and
                    // popup updates below happen even then.
                    if (jsonObject == null)
                    {
                        SendJsonError(cmd, retry);
                    }
                    else if (jsonObject.list == null)
                    {
                        SendJsonListError(cmd, retry);
                    }

                    if (jsonObject != null && jsonObject.list != null)
                    {
                        for (int i = 0; i < jsonObject.list.Count; i++)
                        {
                            var json = jsonObject.list[i];

                            // Only entries with a "result" key are applied; other entries are
                            // skipped.
                            if (json.keys.Contains("result"))
                            {
                                var id = json["id"].i;
                                // An entry is used only when its id matches its position: id 1
                                // must be at index 1, and so on.
                                if (id != i) continue;

                                if (id == 0)
                                {
                                    // result_code arrives as a string and goes through int.Parse,
                                    // which throws if the value is not numeric.
                                    resultCode = int.Parse(json["result_code"].str);
                                    // When result_code is 0 and no hash is pending, the loop stops
                                    // before user_info and user_item are applied, and resultCode
                                    // stays 0. Every other case forces resultCode to 1 and lets
                                    // the later entries apply.
                                    if (resultCode == 0 && string.IsNullOrEmpty(itemBuyHash))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        resultCode = 1;
                                    }
                                }

                                if (id == 1)
                                {
                                    // Refreshes userInfo, including the coin balance that the
                                    // spend events below subtract from diffItemCoin.
                                    SetUserInfo(json["result"]);
                                }
                                if (id == 2)
                                {
                                    JSONObject result = json["result"];

                                    // The list is created if missing and then cleared, so it holds
                                    // exactly the items in this reply.
                                    if (userInfo.myItemList == null)
                                        userInfo.myItemList = new List<MyItem_Json>();

                                    userInfo.myItemList.Clear();
                                    for (int j = 0; j < result.list.Count; j++)
                                    {
                                        userInfo.myItemList.Add(ParseMyItem(result.list[j]));
                                    }
                                    // Runs after the list is rebuilt, so it sees the server's item
                                    // counts.
                                    CheckInGameItem(userInfo.myItemList);
                                }
                            }
                        }
                    }
                    // buyId still holds the value set by ItemBuy. Each branch sends the spend as
                    // diffItemCoin minus the refreshed coin balance, with a label picked by bundle
                    // 1, 2 or 3.
                    if (buyId == 1)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Move+", "Move+ Pack : 5 Moves(1)", COIN_CONSUME_SUBCATEGORY.MOVE_PLUS);
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("OutOfMove Plus5");
                        Singleton<FacebookManager>.Instance.SendAppEventMovePurchase();
						Singleton<FacebookManager>.Instance.SendAppEventBuyMovePopupBuy();

                        // Treasure levels record the Move +5 purchase against NowPlayTreasureLevel
                        // with the flag true; other levels use NowPlayLevel with false.
                        if (GameGlobalData.isTreauseLevel)
                            Singleton<LocalDataManager>.Instance.UpdateBuyingMove5History(GameGlobalData.NowPlayTreasureLevel, true);
                        else
                            Singleton<LocalDataManager>.Instance.UpdateBuyingMove5History(GameGlobalData.NowPlayLevel, false);


                    }
                    else if (buyId == 2)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Punch gun");
                        // In-game items are logged to local history by slot: buyId 2 to 0, 3 to 1,
                        // 4 to 2, 5 to 3 and 15 to 4. Boosters 6, 7 and 8 are not logged.
                        SaveIngameItemPurchase(0, buyBundleId);
                        // A bundle id other than 1, 2 or 3 sends the item event but no coin-spend
                        // event.
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Punch-gun Pack 1 : 1 Items(2)", COIN_CONSUME_SUBCATEGORY.PUNCH_GUN);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Punch-gun Pack 2 : 5 Items(2)", COIN_CONSUME_SUBCATEGORY.PUNCH_GUN);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Punch-gun Pack 3 : 10 Items(2)", COIN_CONSUME_SUBCATEGORY.PUNCH_GUN);
                        }
                    }
                    else if (buyId == 3)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Sand shovel");
                        SaveIngameItemPurchase(1, buyBundleId);
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Sand-Shovel Pack 1 : 1 Items(3)", COIN_CONSUME_SUBCATEGORY.SAND_SHOVEL);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Sand-Shovel Pack 2 : 5 Items(3)", COIN_CONSUME_SUBCATEGORY.SAND_SHOVEL);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Sand-Shovel Pack 3 : 10 Items(3)", COIN_CONSUME_SUBCATEGORY.SAND_SHOVEL);
                        }
                    }
                    else if (buyId == 4)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Cross dart");
                        SaveIngameItemPurchase(2, buyBundleId);
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Cross-dart Pack 1 : 1 Items(4)", COIN_CONSUME_SUBCATEGORY.CROSS_DART);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Cross-dart Pack 2 : 5 Items(4)", COIN_CONSUME_SUBCATEGORY.CROSS_DART);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Cross-dart Pack 3 : 10 Items(4)", COIN_CONSUME_SUBCATEGORY.CROSS_DART);
                        }
                    }
                    else if (buyId == 5)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Net gun");
                        SaveIngameItemPurchase(3, buyBundleId);
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Net-Gun Pack 1 : 1 Items(5)", COIN_CONSUME_SUBCATEGORY.NET_GUN);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Net-Gun Pack 2 : 5 Items(5)", COIN_CONSUME_SUBCATEGORY.NET_GUN);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Net-Gun Pack 3 : 10 Items(5)", COIN_CONSUME_SUBCATEGORY.NET_GUN);
                        }
                    }
                    else if (buyId == 6)
                    {
                        // Boosters 6, 7 and 8 send the item and coin-spend events but make no
                        // SaveIngameItemPurchase call.
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Start Ufo");
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special UFO Pack 1 : 1 Items(6)", COIN_CONSUME_SUBCATEGORY.SPECIAL_UFO);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special UFO Pack 2 : 5 Items(6)", COIN_CONSUME_SUBCATEGORY.SPECIAL_UFO);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special UFO Pack 3 : 10 Items(6)", COIN_CONSUME_SUBCATEGORY.SPECIAL_UFO);
                        }
                    }
                    else if (buyId == 7)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Start Turtle");
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special Turtle Pack 1 : 1 Items(7)", COIN_CONSUME_SUBCATEGORY.SPECIAL_TURTLE);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special Turtle Pack 2 : 5 Items(7)", COIN_CONSUME_SUBCATEGORY.SPECIAL_TURTLE);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special Turtle Pack 3 : 10 Items(7)", COIN_CONSUME_SUBCATEGORY.SPECIAL_TURTLE);
                        }
                    }
                    else if (buyId == 8)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Start Plus3");
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special 3Move Pack 1 : 1 Items(8)", COIN_CONSUME_SUBCATEGORY.SPECIAL_MOVE_PLUS_3);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special 3Move Pack 2 : 5 Items(8)", COIN_CONSUME_SUBCATEGORY.SPECIAL_MOVE_PLUS_3);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Booster", "Special 3Move Pack 3 : 10 Items(8)", COIN_CONSUME_SUBCATEGORY.SPECIAL_MOVE_PLUS_3);
                        }
                    }
                    else if (buyId == 15)
                    {
                        Singleton<FacebookManager>.Instance.SendAppEventItemBuy("Scissors");
                        SaveIngameItemPurchase(4, buyBundleId);
                        if (buyBundleId == 1)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Scissors Pack 1 : 1 Items(15)", COIN_CONSUME_SUBCATEGORY.SCISSORS);
                        }
                        else if (buyBundleId == 2)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Scissors Pack 2 : 5 Items(15)", COIN_CONSUME_SUBCATEGORY.SCISSORS);
                        }
                        else if (buyBundleId == 3)
                        {
                            Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "In-Game Item", "Scissors Pack 3 : 10 Items(15)", COIN_CONSUME_SUBCATEGORY.SCISSORS);
                        }
                    }

                    // Hidden before the popup callbacks, so a popup opened by them is not covered
                    // by the loading layer.
                    ShowLoadingAnimation(false, false);

                    // In-game popups are chosen by POPUP_STATE. These are separate ifs, but only
                    // the branch matching the current state runs.
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                    {
                        if (POPUP_DEFINE.POPUP_STATE == 16)
                        {
                            PopupSingleton<ComtinuePopup>.Instance.CloseAfterBuyMove();
                        }
                        if (POPUP_DEFINE.POPUP_STATE == 18)
                        {
                            // Only the item shop checks resultCode and closes itself when it is 0.
                            // The continue popups (16, 37, 66) and the recommend popup (49) always
                            // take the success path.
                            if (resultCode == 1)
                            {
                                PopupSingleton<ItemShopPopup>.Instance.OnItemBuySuccessed();
                            }
                            else
                            {
                                PopupSingleton<ItemShopPopup>.Instance.Close();
                            }
                        }
                        if (POPUP_DEFINE.POPUP_STATE == 37)
                        {
                            PopupSingleton<QuestContinuePopup>.Instance.CloseAfterBuyMove();
                        }
                        if (POPUP_DEFINE.POPUP_STATE == 66)
                        {
                            PopupSingleton<TreasureContinuePopup>.Instance.CloseAfterBuyMove();
                        }
                        if (POPUP_DEFINE.POPUP_STATE == 49)
                        {
                            PopupSingleton<InGameItemRecommedPopup>.Instance.OnItemBuySuccessed();
                        }
                    }

                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        // The lobby reads the state through GetNowPopupState() rather than
                        // POPUP_STATE, and both of its popups close when resultCode is 0.
                        if (POPUP_DEFINE.GetNowPopupState() == 9)
                        {
                            if (resultCode == 1)
                            {
                                PopupSingleton<LobbyItemShopPopup>.Instance.OnItemBuySuccessed();
                            }
                            else
                            {
                                PopupSingleton<LobbyItemShopPopup>.Instance.Close();
                            }
                        }
                        else if (POPUP_DEFINE.GetNowPopupState() == 49)
                        {
                            if (resultCode == 1)
                            {
                                PopupSingleton<LobbyItemRecommedPopup>.Instance.OnItemBuySuccessed();
                            }
                            else
                            {
                                PopupSingleton<LobbyItemRecommedPopup>.Instance.Close();
                            }
                        }
                    }

                    // Cleared last, after every resultCode check in this reply, so the next
                    // purchase starts with an empty hash.
                    itemBuyHash = string.Empty;
                },
                (errorCode) =>
                {
                    // On a failed request nothing is applied locally. Only the loading animation,
                    // the hash and the shop popup are updated.
                    Debug.Log("CallforItemBuyByBestHTTP : failed");
                    
                    Debug.Log("error");
                    ShowLoadingAnimation(false, false);

                    itemBuyHash = string.Empty;

                    // In-game, only the item shop (state 18) hears about the failure; other
                    // in-game popups stay as they are.
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                    {
                        if (POPUP_DEFINE.POPUP_STATE == 18)
                        {
                            PopupSingleton<ItemShopPopup>.Instance.OnItemBuyFailed();
                        }
                    }

                    // In the lobby, LobbyItemShopPopup is told of the failure whatever popup state
                    // is current.
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        PopupSingleton<LobbyItemShopPopup>.Instance.OnItemBuyFailed();
                    }
                },
                "8888_ITEM_BUY"
        );
    }

    /// <summary>
    /// Records an in-game item purchase against the level being played. Bundle 2 counts 5 items,
    /// bundle 3 counts 10, and any other bundle counts 1.
    /// </summary>
    private void SaveIngameItemPurchase(int index, int bundleID)
    {
		int itemCnt=1;
        if (bundleID == 2)
        {
			itemCnt = 5;
        }
        else if (bundleID == 3)
        {
			itemCnt = 10;
        }
		
        Singleton<LocalDataManager>.Instance.UpdateInGameItemPurchaseHistory(GameGlobalData.NowPlayLevel, index, itemCnt);
    }

    /// <summary>
    /// Buys lives with a life_buy command plus a user_info refresh. Unlike ItemBuy, it does not
    /// sync offline data first.
    /// </summary>
    public void SendLifeBuy()
    {
        // Captured before the request, like the item purchase, so the life handler can compute the
        // coins spent after SetUserInfo.
        diffItemCoin = Singleton<NetworkManager>.Instance.userInfo.coin;
        ShowLoadingAnimation(true, true);

        JSONObject json = new JSONObject();
        json.AddField("cmd", "life_buy");
        json.AddField("id", 0);

        JSONObject json_0 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref json_0);
        }
        // The life purchase always sends iid 1; no bundle is chosen here.
        json_0.AddField("iid", 1);

        // heartBuyHash works like itemBuyHash but is separate, so a life purchase and an item
        // purchase keep their own hashes.
        heartBuyHash = Guid.NewGuid().ToString();
        json_0.AddField("hash", heartBuyHash);

        json.AddField("params", json_0);

        JSONObject json_1 = new JSONObject();
        json_1.AddField("cmd", "user_info");
        json_1.AddField("id", 1);
        JSONObject userinfo_params = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userinfo_params);
        }
        json_1.AddField("params", userinfo_params);

        // Two commands only, so the handler expects replies at indexes 0 and 1.
        JSONObject jsonAll = new JSONObject();
        jsonAll.Add(json);
        jsonAll.Add(json_1);

        CallforLifeBuyByBestHTTP(jsonAll.ToString());
    }

    /// <summary>
    /// Applies the life purchase reply. Whenever the reply list is non-empty, it sends the spend
    /// event, refills lives with AddLifeMax and reports success to the scene's life shop popup.
    /// </summary>
    private void CallforLifeBuyByBestHTTP(string message)
    {
        ServerProxy server = new ServerProxy();
        server.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry,
                    Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
                (response, cmd, retry) =>
                {
                    JSONObject jsonObject = new JSONObject(response.DataAsText);
                    int resultCode = 1;

                    if (jsonObject == null)
                    {
                        SendJsonError(cmd, retry);
                    }
                    else if (jsonObject.list == null)
                    {
                        SendJsonListError(cmd, retry);
                    }

                    // Unlike the item handler, this one also requires a non-empty list. An empty
                    // reply skips the refill and the popup callback, but still clears the hash and
                    // hides loading.
                    if (jsonObject != null && jsonObject.list != null && jsonObject.list.Count > 0)
                    {
                        for (int i = 0; i < jsonObject.list.Count; i++)
                        {
                            var json = jsonObject.list[i];

                            if (json.keys.Contains("result"))
                            {
                                var id = json["id"].i;
                                if (id != i) continue;
                                if (id == 0)
                                {
                                    resultCode = int.Parse(json["result_code"].str);
                                    // Same rule as the item purchase: result_code 0 with no
                                    // pending hash stops the loop before user_info is applied.
                                    // Nothing after the loop reads resultCode.
                                    if (resultCode == 0 && string.IsNullOrEmpty(heartBuyHash))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        resultCode = 1;
                                    }
                                }

                                if (id == 1)
                                {
                                    SetUserInfo(json["result"]);
                                }
                            }
                        }
                        // Runs after the loop even if it stopped early. In that case userInfo.coin
                        // was not refreshed, and the reported spend is whatever difference the old
                        // balance gives.
                        Singleton<FacebookManager>.Instance.SendAppEventConsumeCoin(diffItemCoin - Singleton<NetworkManager>.Instance.userInfo.coin, "Life", "Life Pack : 5 Lives Items(10)", COIN_CONSUME_SUBCATEGORY.LIFE);

                        // Lives are filled to the maximum locally; the server's user_info is not
                        // read for the life count.
                        Singleton<LifeManager>.Instance.AddLifeMax();

                        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                            PopupSingleton<LifeShopPopup>.Instance.OnPurchaseSuccessed();
                        else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                            PopupSingleton<InGameLifeShopPopup>.Instance.OnPurchaseSuccessed();
                    }

                    // Both the success and failure paths clear the hash and hide the loading
                    // animation, in opposite order.
                    heartBuyHash = string.Empty;
                    ShowLoadingAnimation(false, false);
                },
                (errorCode) =>
                {
                    // Each scene has its own failure callback. The loading animation is hidden
                    // after the popup is told.
                    Debug.Log("error");
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                        PopupSingleton<LifeShopPopup>.Instance.OnPurchaseFailed();
                    else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                        PopupSingleton<InGameLifeShopPopup>.Instance.OnPurchaseFailed();

                    heartBuyHash = string.Empty;
                    ShowLoadingAnimation(false, false);
                },
                "8888_Life_BUY"
        );
    }

    /// <summary>
    /// Requests the current coin sale with a single get_coin_sale command. The loading animation is
    /// shown only in the lobby.
    /// </summary>
    public void CheckSaleData()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            ShowLoadingAnimation(true, true);

        JSONObject json = new JSONObject();
        json.AddField("cmd", "get_coin_sale");
        json.AddField("id", 0);

        JSONObject json_0 = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref json_0);
        }
        // Sent as a single object, not an array; the handler still reads the reply's list and
        // expects id 0 at index 0.
        json.AddField("params", json_0);

        CallforGetCoinSaleByBestHTTP(json.ToString());
    }


    /// <summary>
    /// Parses the coin sale reply, passing the result as a string to
    /// DataParseForUnity_CoinSaleResult, then lets the lobby or gameplay react to it.
    /// </summary>
    private void CallforGetCoinSaleByBestHTTP(string message)
    {
        ServerProxy server = new ServerProxy();
        server.SendMessage(serverURL, message, Singleton<NetworkManager>.Instance.retry,
                    Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
                (response, cmd, retry) =>
                {
                    JSONObject jsonObject = new JSONObject(response.DataAsText);

                    if (jsonObject == null)
                    {
                        SendJsonError(cmd, retry);
                    }
                    else if (jsonObject.list == null)
                    {
                        SendJsonListError(cmd, retry);
                    }

                    if (jsonObject != null && jsonObject.list != null)
                    {
                        for (int i = 0; i < jsonObject.list.Count; i++)
                        {
                            var json = jsonObject.list[i];

                            if (json.keys.Contains("result"))
                            {
                                var id = json["id"].i;
                                if (id != i) continue;
                                if (id == 0)
                                {
                                    DataParseForUnity_CoinSaleResult(json["result"].ToString());
                                }
                            }
                        }
                    }

                    // The second argument is true here but false in the failure path and in the
                    // purchase handlers; it is passed on as is.
                    ShowLoadingAnimation(false, true);
                    if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                    {
                        // The lobby is notified only when coinSaleInfo is set; in-game, CheckSale
                        // is called whatever the parse produced.
                        if (Singleton<NetworkManager>.Instance.coinSaleInfo != null)
                        {
                            Singleton<Lobby>.Instance.CheckCoinSaleForLobby();
                        }
                    }
                    else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                    {
                        Singleton<GamePlay>.Instance.CheckSale();
                    }
                },
                (errorCode) =>
                {
                    Debug.Log("error");
                    // On failure no sale data is changed and neither scene is notified.
                    ShowLoadingAnimation(false, false);
                },
                "8888_GET_SALE_COIN"
        );
    }

    /// <summary>
    /// Returns the first package with pid 1 from the cached list, or null when the list is null or
    /// has no such entry.
    /// </summary>
    public PackageList_Json GetStarterPackageInfo()
    {
        if (packageList == null)
            return null;

        // FirstOrDefault returns null when no package has pid 1, which both starter-pack checks
        // treat as an error and stop on.
        return packageList.Where(item => item.pid == 1).FirstOrDefault();
    }


    /// <summary>
    /// Queues starter-pack popup 39 at most once per day record, with popupLocation 0. It needs a
    /// loaded package list, network access and a pid 1 package.
    /// </summary>
    public void CheckOneDayStarterPack()
    {

        if (packageList == null || packageList.Count == 0)
        {
            return;
        }

        // Offline players never get the popup, even if the cached list meets every other
        // condition.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        PackageList_Json starterPack = GetStarterPackageInfo();
        if (starterPack == null)
        {
            Debug.LogError("Can't find starter package info");
            return;
        }

        // All must hold: level at least unlock_level, no payments so far, registered at least
        // reg_since_ago ago (as returned by GetRegSinceAgo), the one-day record still 0, and popup
        // 39 neither queued nor showing. For example, with unlock_level 10 a level 9 player is
        // skipped.
        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= starterPack.unlock_level && Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 && Singleton<LocalDataManager>.Instance.GetRegSinceAgo() >= starterPack.reg_since_ago && Singleton<LocalDataManager>.Instance.GetOneDaySPData() == 0 && !POPUP_DEFINE.IsContain(39) && POPUP_DEFINE.POPUP_STATE != 39)
        {
            // Written before the popup is queued, so this method queues the popup only while
            // GetOneDaySPData is still 0.
            Singleton<LocalDataManager>.Instance.SetOneDaySPData();
            Singleton<NetworkManager>.Instance.popupLocation = 0;

            // Before the startup popups have been checked, the popup goes on the lobby's
            // first-show list; afterwards it goes straight into POPUP_DEFINE.
            if (!GameGlobalData.isCheckedGameStartUpPopup)
            {
                Singleton<Lobby>.Instance.AddFirstShowPopupList(39);
            }
            else
            {
                POPUP_DEFINE.Add(39);
            }
        }
    }

    /// <summary>
    /// Queues starter-pack popup 39 from a given location, with the same level, payment,
    /// registration and duplicate checks as CheckOneDayStarterPack but without the one-day record.
    /// </summary>
    public void CheckStarterPack(int popupLocation)
    {
        if (packageList == null || packageList.Count == 0)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        PackageList_Json starterPack = GetStarterPackageInfo();
        if (starterPack == null)
        {
            Debug.LogError("Can't find starter package info");
            return;
        }

        // An active event sale blocks the starter pack here but not in CheckOneDayStarterPack.
        if (Singleton<EventSaleManager>.Instance.IsEventOn())
            return;

        // Also skipped when showBeforeCoinshop already contains 85.
        if (GameGlobalData.showBeforeCoinshop.IsExist(85))
            return;

        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= starterPack.unlock_level && Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 && Singleton<LocalDataManager>.Instance.GetRegSinceAgo() >= starterPack.reg_since_ago && !POPUP_DEFINE.IsContain(39) && POPUP_DEFINE.POPUP_STATE != 39)
        {
            // popupLocation is stored on the singleton before the popup is queued, where it stays
            // for code that reads it later.
            Singleton<NetworkManager>.Instance.popupLocation = popupLocation;
            POPUP_DEFINE.Add(39);
        }
        
    }

    /// <summary>
    /// Logs success when the first reply entry has a "success" key. It reads list[0] directly, with
    /// none of the null or count checks the other handlers use.
    /// </summary>
    private void RequestSetEarnFreeLifeForFirstZeroLife_CALLBACK(BestHTTP.HTTPResponse response, string cmd, int retry)
    {
        JSONObject jsonObject = new JSONObject(response.DataAsText);

        if (jsonObject.list[0].keys.Contains("success"))
        {
            Debug.Log("[TP_NET] set_life_once success");
        }
    }

    /// <summary>
    /// Sends a single set_life_once command with the free-life iid. Request failures are ignored,
    /// and nothing local changes on success.
    /// </summary>
    public void RequestSetEarnFreeLifeForFirstZeroLife()
    {
        JSONObject json = new JSONObject();
        json.AddField("cmd", "set_life_once");
        json.AddField("id", 0);

        JSONObject jsonParam = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonParam);
        }
        jsonParam.AddField("iid", GameGlobalData.iid_FIRST_FREE_LIFE);
        json.AddField("params", jsonParam);

        ServerProxy server = new ServerProxy();
        // A method reference serves as the success callback, and no tag string follows the failure
        // callback, unlike the purchase requests.
        server.SendMessage(serverURL, json.ToString(), Singleton<NetworkManager>.Instance.retry,
        Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
                RequestSetEarnFreeLifeForFirstZeroLife_CALLBACK
            , (errorCode) =>
            {
                // Do nothing
            }
        );
    }

    /// <summary>
    /// Sends set_move_once for iid 1 and bundle 1, the same ids the Move +5 purchase uses, then
    /// calls OnFinished whatever the outcome.
    /// </summary>
    public void RequestSetEarnFreeMoveForFirstFail(Action OnFinished = null)
    {
        JSONObject firstMoveJSON = new JSONObject();
        firstMoveJSON.AddField("cmd", "set_move_once");
        firstMoveJSON.AddField("id", 0);

        JSONObject jsonFirstMove_params = new JSONObject();
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref jsonFirstMove_params);
        }
        jsonFirstMove_params.AddField("iid", 1);
        jsonFirstMove_params.AddField("bundle_id", 1);
        firstMoveJSON.AddField("params", jsonFirstMove_params);
        
        ServerProxy server = new ServerProxy();
        server.SendMessage(serverURL, firstMoveJSON.ToString(), Singleton<NetworkManager>.Instance.retry,
        Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout,
            (response, cmd, retry) =>
            {
                // The reply is not read. OnFinished runs on success and on failure alike, so
                // callers can continue either way.
                if (OnFinished != null)
                    OnFinished();
            }, (errorCode) =>
            {
                if (OnFinished != null)
                    OnFinished();
            }
        );
    }

    private bool IsLobbyScene()
    {
        return GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE;
    }
    
    /// <summary>
    /// Starts the league check. It reads ca_uid from userInfo rather than from LocalDataManager,
    /// and stops if that value is null, "off" or "none".
    /// </summary>
    public void CheckLeagueJoinable()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
            return;

        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off" ||
            Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none")
            return;

        // Both flags are set before the request is sent, so league state reads as not joined and
        // busy while it is in flight.
        GameGlobalData.leagueJoinComplete = false;
        GameGlobalData.isLeagueNetworking = true;

        // The objects are created as explicit OBJECT types, and device info is added without the
        // CAUID guard, because ca_uid was checked above.
        JSONObject checkJson = new JSONObject(JSONObject.Type.OBJECT);
        checkJson.AddField("cmd", "league_check");
        checkJson.AddField("id", 0);
        JSONObject checkParams = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref checkParams);

        checkJson.AddField("params", checkParams);

        // Serialized with Print() and handed to CallforLeagueCheckByBestHTTP, which sends it and
        // handles the reply.
        string message = checkJson.Print();
        CallforLeagueCheckByBestHTTP(message);
    }
}

/*
 * Sends the game server's in-app purchase and restore requests, then turns the replies into
 * callbacks, local user state and analytics events. Each purchase or restore call builds a JSON
 * array of commands: the purchase command, then user_info, and for packages also user_item. It
 * posts the array through ServerProxy.SendMessage and reads the reply array by position, so entry
 * 0 is the purchase result, 1 is user info and 2 is the item list. Package purchases carry state
 * across the round trip: CreateReqBuyPackage stores purchaseReceipt in ReceiptStash and copies the
 * coin count into prevCoin, and the reply handler reads both and removes the receipt only after
 * success. Restore calls resend a stashed receipt's signature and signed data with a restore flag,
 * and the last requests record Optimove events and fetch piggy bank info through the shared proxy
 * field.
 */
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using System;
using DoozyUI;
using DG.Tweening;
using JsonFx.Json;
using Facebook.Unity;
using AppsFlyerSDK;
using utils;
using GameRequestJson;
using GameDataEnum;

public partial class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Builds a two-command batch: a buy_coin request carrying the store's signed data and
    /// signature, then a user_info request so the same reply returns refreshed user data. It also
    /// replaces purchaseReceipt and adds it to ReceiptStash while building, before anything is
    /// sent, so the receipt is kept locally even if the request never completes.
    /// </summary>
    private string CreateReqBuyCoin(PurchaseEventArgs _purchaseEvt, string coinId, int cid)
    {
        JSONObject jsonReqBuyCoin = new JSONObject();

        jsonReqBuyCoin.AddField("cmd", "buy_coin");

        // id값 현재 사용안함
        jsonReqBuyCoin.AddField("id", 0);

        JSONObject paramsJsonReqBuyCoin = new JSONObject();

        // GetCAUID is compared against the values "none" and "off". Device, version and CAUID
        // fields are added only when it holds neither, so with either value the params go out
        // without them.
        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsJsonReqBuyCoin);
        }
        paramsJsonReqBuyCoin.AddField("purchase_type", "coin");
        paramsJsonReqBuyCoin.AddField("cid", cid);
        paramsJsonReqBuyCoin.AddField("device", Singleton<Version_TP>.Instance.Device_Text);         // 현재 실행되고 있는 기기 정보

        // 영수증
        Dictionary<string, object> receipt = (Dictionary<string, object>)JsonReader.Deserialize(_purchaseEvt.purchasedProduct.receipt);

        // 원래는 Payload에 영수증이 담겨 오지만, 이번 본섭 SDK에서는 Payload에 json과 signature가 담겨 옵니다
        Dictionary<string, object> payload = (Dictionary<string, object>)JsonReader.Deserialize((string)receipt["Payload"]);
        // payload is the inner JSON decoded from the Payload string. The casts expect both json
        // and signature to be strings, and a missing key throws KeyNotFoundException from the
        // dictionary indexer before any request is built.
        string jsonStr = (string)payload["json"];
        string signaturePay = (string)payload["signature"];

        paramsJsonReqBuyCoin.AddField("signature", signaturePay);
        paramsJsonReqBuyCoin.AddField("signed_data", jsonStr);

        // 영수증 저장
        purchaseReceipt = new Receipt(cid, ReceiptPurchaseType.COIN, jsonStr, signaturePay);
        // The receipt is stashed here, when the message is built, not when the reply arrives.
        ReceiptStash.Instance.AddReceipt(purchaseReceipt);

        jsonReqBuyCoin.AddField("params", paramsJsonReqBuyCoin);

        JSONObject jsonUserInfo = new JSONObject();

        jsonUserInfo.AddField("cmd", "user_info");

        // id값 현재 사용안함
        jsonUserInfo.AddField("id", 1);

        JSONObject userInfoJsonUserInfo = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userInfoJsonUserInfo);
        }


        jsonUserInfo.AddField("params", userInfoJsonUserInfo);

        // The order of the Add calls sets the reply layout: the handler reads list[0] as the
        // purchase result and list[1] as user info.
        JSONObject multiJson = new JSONObject();
        multiJson.Add(jsonReqBuyCoin);       //구입 Json
        multiJson.Add(jsonUserInfo);         //User정보 Json

        return multiJson.ToString();
    }

    /// <summary>
    /// Sends a coin-sale purchase and settles it from the reply. OnFail runs on an HTTP error, on a
    /// reply that is not a two-element array, on a missing success key, or when either command
    /// reports failure. OnSuccess runs otherwise, including for test purchases, which only skip
    /// analytics. Unlike the package path, no receipt is stashed or removed here.
    /// </summary>
    public void SendBuyCoinSale(PurchaseEventArgs _purchaseEvt, string coinId, int cid, System.Action OnSuccess, System.Action OnFail)
    {
        string jsonStr = CreateReqBuyCoinSale(_purchaseEvt, coinId, cid);
        ServerProxy proxy = new ServerProxy();

        // retry, connectionTimeout and timeout are read from the singleton instance at send time.
        // The first lambda receives the raw response and the second receives an error code.
        proxy.SendMessage(this.serverURL, jsonStr, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) =>
        {
            JSONObject jsonObject = new JSONObject(response.DataAsText);
            // Exactly two entries are expected, one per command sent; any other count is treated
            // as a parse failure.
            if (jsonObject == null || jsonObject.list == null || jsonObject.list.Count != 2)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("JsonParsing error");
                OnFail();
                return;
            }

            // Each entry must contain a success key before its boolean is read. A missing key is
            // reported as a server error, not a parse error.
            if (jsonObject.list[0].keys.Contains("success") == false ||
                jsonObject.list[1].keys.Contains("success") == false)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("GameServer error");
                OnFail();
                return;
            }

            bool isBuyCoinSuccess = jsonObject.list[0]["success"].b;
            bool isUserInfoSuccess = jsonObject.list[1]["success"].b;

            // User info is applied whenever its own command succeeded, even when the purchase
            // command failed, so local state can change before the failure branch below.
            if (isUserInfoSuccess == true)
            {
                SetUserInfo(jsonObject.list[1]["result"]);
            }


            if (isBuyCoinSuccess == false || isUserInfoSuccess == false)
            {
                // tempStringBuilder is a shared buffer, so its length is reset before the message
                // is built. For example, a failed purchase with a successful user_info yields
                // "GameServer fail -BuyCoin", and both failing yields "GameServer fail -BuyCoin
                // -UserInfo".
                GameUtils.tempStringBuilder.Length = 0;
                GameUtils.tempStringBuilder.Append("GameServer fail");
                if (isBuyCoinSuccess == false) GameUtils.tempStringBuilder.Append(" -BuyCoin");
                if (isUserInfoSuccess == false) GameUtils.tempStringBuilder.Append(" -UserInfo");

                Singleton<FacebookManager>.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());

                OnFail();
                return;
            }


            // The tester flag is read from the purchase command's result in list[0], not from user
            // info.
            bool isTestPurchase = IsTestPurchase(jsonObject.list[0]["result"]);
            if (isTestPurchase)
            {
                UnityEngine.Debug.Log("테스트 결제");
            }

            // Analytics are sent only for a real store event that the server did not flag as a
            // tester purchase. Revenue and currency come from the store product's metadata, not
            // from the server reply.
            if (_purchaseEvt != null && isTestPurchase == false)
            {
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode);
                eventValues.Add("af_revenue", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString());
                eventValues.Add("af_quantity", "1");
                eventValues.Add("af_content_id", _purchaseEvt.purchasedProduct.definition.id);
                eventValues.Add("CA_UID", NetworkManager.Instance.userInfo.ca_uid); // is added to all events

                UnityEngine.Debug.Log("[AF] af_purchase");
                AppEventManager.Instance.LogAdTrackerEventForce("af_purchase", eventValues, true, true);

                AppEventManager.Instance.LogPurchaseToBraze(_purchaseEvt.purchasedProduct.definition.id, _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode, _purchaseEvt.purchasedProduct.metadata.localizedPrice, null);

                // The coin amount for the events below comes from GameGlobalData.coinPurchaseInfo.
                // When it is null, only af_purchase and the Braze purchase are logged.
                if (GameGlobalData.coinPurchaseInfo != null)
                {
                    // pay_count is read after SetUserInfo has applied the user_info result, so a
                    // value of 1 is taken as the user's first paid purchase. cid is passed as the
                    // first-purchase event's location.
                    if (NetworkManager.Instance.userInfo.pay_count == 1)
                    {
                        // productType is set to COIN_PACK_SALE only on this first-purchase branch.
                        GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK_SALE;
                        Singleton<FacebookManager>.Instance.SendAppEventPlayerFirstPurchase(
                            GameGlobalData.coinPurchaseInfo.purchaseCoin,
                            _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString(), cid, false, false);

                        Dictionary<string, string> eventParams = new Dictionary<string, string>();
                        eventParams.Add("af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode);
                        eventParams.Add("af_price", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString());
                        eventParams.Add("af_quantity", "1");
                        eventParams.Add("af_content_id", _purchaseEvt.purchasedProduct.definition.id);
                        eventParams.Add("CA_UID", NetworkManager.Instance.userInfo.ca_uid); // is added to all events
                        AppEventManager.Instance.LogAdTrackerEvent("af_first_time_purchase", eventParams, true, true);
                    }

                    Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(GameGlobalData.coinPurchaseInfo.purchaseCoin, "Purchased with Real Money", false, true);
                }

            }

            // OnSuccess is also called for test purchases; only the analytics block is skipped for
            // them.
            OnSuccess();
        }
        , (errorCode) =>
        {
            // The HTTP error code is folded into the failure event text, so a code of 500 becomes
            // "HTTP Error 500".
            Singleton<FacebookManager>.Instance.SendAppEventIAPFail("HTTP Error " + errorCode);

            OnFail();
        }
        , "8888_COIN_BUY");
    }

    /// <summary>
    /// Builds the buy_coin_sale plus user_info batch. It differs from CreateReqBuyCoin in three
    /// ways: it sends purchase_type coin_sale, it forwards an Amazon build's raw Payload as a
    /// single receipt field instead of splitting it into signed data and signature, and it stashes
    /// no receipt.
    /// </summary>
    private string CreateReqBuyCoinSale(PurchaseEventArgs _purchaseEvt, string coinId, int cid)
    {
        JSONObject jsonReqBuyCoin = new JSONObject();

        jsonReqBuyCoin.AddField("cmd", "buy_coin_sale");

        // id값 현재 사용안함
        jsonReqBuyCoin.AddField("id", 0);

        JSONObject paramsJsonReqBuyCoin = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsJsonReqBuyCoin);
        }

        paramsJsonReqBuyCoin.AddField("purchase_type", "coin_sale");
        paramsJsonReqBuyCoin.AddField("cid", cid);
        paramsJsonReqBuyCoin.AddField("device", Singleton<Version_TP>.Instance.Device_Text);         // 현재 실행되고 있는 기기 정보

        // 영수증
        Dictionary<string, object> receipt = (Dictionary<string, object>)JsonReader.Deserialize(_purchaseEvt.purchasedProduct.receipt);

        // isAmazon selects the receipt format. On Amazon builds the Payload string is forwarded
        // unparsed; otherwise it is decoded as JSON to extract json and signature.
        if(Singleton<Version_TP>.Instance.isAmazon)
        {
            // 아마존은 Payload에 영수증이 담겨옴
            string payload = (string)receipt["Payload"];

            // The Amazon path sends only the receipt field, with no signature or signed_data
            // fields.
            paramsJsonReqBuyCoin.AddField("receipt", payload);
        }
        else
        {
            // 원래는 Payload에 영수증이 담겨 오지만, 이번 본섭 SDK에서는 Payload에 json과 signature가 담겨 옵니다
            Dictionary<string, object> payload = (Dictionary<string, object>)JsonReader.Deserialize((string)receipt["Payload"]);
            string jsonStr = (string)payload["json"];
            string signaturePay = (string)payload["signature"];

            paramsJsonReqBuyCoin.AddField("signature", signaturePay);
            paramsJsonReqBuyCoin.AddField("signed_data", jsonStr);
        }

        jsonReqBuyCoin.AddField("params", paramsJsonReqBuyCoin);

        JSONObject jsonUserInfo = new JSONObject();

        jsonUserInfo.AddField("cmd", "user_info");

        // id값 현재 사용안함
        jsonUserInfo.AddField("id", 1);

        JSONObject userInfoJsonUserInfo = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userInfoJsonUserInfo);
        }

        jsonUserInfo.AddField("params", userInfoJsonUserInfo);

        JSONObject multiJson = new JSONObject();
        multiJson.Add(jsonReqBuyCoin);       //구입 Json
        multiJson.Add(jsonUserInfo);         //User정보 Json

        return multiJson.ToString();
    }

    /// <summary>
    /// Returns true only when the result has a tester field whose string value is exactly "yes". A
    /// missing field, "no", "YES" or a non-string value all give false. result must not be null,
    /// since its keys are read directly.
    /// </summary>
    private bool IsTestPurchase(JSONObject result)
    {
        if (result.keys.Contains("tester") == false)
        {
            return false;
        }

        if (result["tester"].str == "yes")
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends a paid package purchase and settles it from a three-entry reply. CreateReqBuyPackage
    /// runs first and already stashes the receipt and records prevCoin, so every later failure path
    /// leaves the receipt in ReceiptStash; only the success path removes it. Purchase-step events
    /// report PURCHASE_FAIL or PURCHASE_SUCCESS with the receipt's id, except on an HTTP error,
    /// which sends only the IAP failure event.
    /// </summary>
    public void SendBuyPacakge(PurchaseEventArgs _purchaseEvt, string packageId, int pid, System.Action OnSuccess, System.Action OnFail)
    {
        string jsonStr = CreateReqBuyPackage(_purchaseEvt, packageId, pid);

        // In development builds with bCheatPurchaseFail set, the call fails before any network
        // traffic. It fails after the receipt has been stashed, so that receipt stays in
        // ReceiptStash.
        if(Singleton<Version_TP>.Instance.isDevVersion && GameGlobalData.bCheatPurchaseFail)
        {
            UnityEngine.Debug.Log("[STASH] for test forced fail");
            OnFail();
            return;
        }

        ServerProxy proxy = new ServerProxy();
        proxy.SendMessage(this.serverURL, jsonStr, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) =>
        {
            UnityEngine.Debug.Log(response.DataAsText);

            JSONObject jsonObject = new JSONObject(response.DataAsText);
            // tempReceiptId is -1 when purchaseReceipt is null. It is captured once at the start,
            // so every event below reports the same id.
            int tempReceiptId = -1;
            if (purchaseReceipt != null)
            {
                tempReceiptId = purchaseReceipt.id;
            }

            // Three entries are required, matching buy_package, user_info and user_item in the
            // order CreateReqBuyPackage adds them.
            if (jsonObject == null || jsonObject.list == null || jsonObject.list.Count != 3)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("JsonParsing error");
                Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.PURCHASE_FAIL, tempReceiptId);
                OnFail();
                return;
            }

            if (jsonObject.list[0].keys.Contains("success") == false || 
                jsonObject.list[1].keys.Contains("success") == false ||
                jsonObject.list[2].keys.Contains("success") == false)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("GameServer error");
                Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.PURCHASE_FAIL, tempReceiptId);
                OnFail();
                return;
            }

            bool isBuyPackageSuccess = jsonObject.list[0]["success"].b;
            bool isUserInfoSuccess = jsonObject.list[1]["success"].b;
            bool isUserItemSuccess = jsonObject.list[2]["success"].b;

            if (isUserInfoSuccess == true)
            {
                SetUserInfo(jsonObject.list[1]["result"]);
            }

            // The local item list is rebuilt from scratch: created if null, cleared, refilled in
            // order by parsing each entry of the user_item result, then passed to CheckInGameItem.
            // An empty result leaves an empty list.
            if (isUserItemSuccess == true)
            {
                // 사용자 아이템 정보 갱신
                JSONObject _list = jsonObject.list[2]["result"];
                if (userInfo.myItemList == null)
                {
                    userInfo.myItemList = new List<MyItem_Json>();
                }

                userInfo.myItemList.Clear();

                for (int i = 0; i < _list.list.Count; i++)
                {
                    userInfo.myItemList.Add(ParseMyItem(_list.list[i]));
                }
                CheckInGameItem(userInfo.myItemList);
            }


            // Any one of the three commands failing fails the purchase, even though user info and
            // items may already have been refreshed above.
            if (isBuyPackageSuccess == false || isUserInfoSuccess == false || isUserItemSuccess == false)
            {
                GameUtils.tempStringBuilder.Length = 0;
                GameUtils.tempStringBuilder.Append("GameServer fail");
                if (isBuyPackageSuccess == false) GameUtils.tempStringBuilder.Append(" -BuyPackage");
                if (isUserInfoSuccess == false) GameUtils.tempStringBuilder.Append(" -UserInfo");
                if (isUserItemSuccess == false) GameUtils.tempStringBuilder.Append(" -UserItem");

                Singleton<FacebookManager>.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());
                Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.PURCHASE_FAIL, tempReceiptId);
                OnFail();
                return;
            }

            bool isTestPurchase = IsTestPurchase(jsonObject.list[0]["result"]);
            if(isTestPurchase)
            {
                UnityEngine.Debug.Log("테스트 결제");
            }

            //AppsFlyer purchase
            if (_purchaseEvt != null && isTestPurchase == false)
            {
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode);
                eventValues.Add("af_revenue", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString());
                eventValues.Add("af_quantity", "1");
                eventValues.Add("af_content_id", _purchaseEvt.purchasedProduct.definition.id);
                eventValues.Add("CA_UID", NetworkManager.Instance.userInfo.ca_uid); // is added to all events

                UnityEngine.Debug.Log("[AF] af_purchase");
                AppEventManager.Instance.LogAdTrackerEventForce("af_purchase", eventValues, true, true);

                AppEventManager.Instance.LogPurchaseToBraze(_purchaseEvt.purchasedProduct.definition.id,
                _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode,
                _purchaseEvt.purchasedProduct.metadata.localizedPrice, null);


                // The first-purchase and coin-earned events both report userInfo.coin, as it
                // stands after SetUserInfo, minus prevCoin. For example, 1200 coins recorded
                // before the request and 4700 after gives 3500. locationID is sent as the
                // location.
                if (NetworkManager.Instance.userInfo.pay_count == 1)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventPlayerFirstPurchase(
                        NetworkManager.Instance.userInfo.coin - prevCoin,
                        _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString(), locationID, false, true);

                    Dictionary<string, string> eventParams = new Dictionary<string, string>();
                    eventParams.Add("af_currency", _purchaseEvt.purchasedProduct.metadata.isoCurrencyCode);
                    eventParams.Add("af_price", _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString());
                    eventParams.Add("af_quantity", "1");
                    eventParams.Add("af_content_id", _purchaseEvt.purchasedProduct.definition.id);
                    eventParams.Add("CA_UID", NetworkManager.Instance.userInfo.ca_uid); // is added to all events
                    AppEventManager.Instance.LogAdTrackerEvent("af_first_time_purchase", eventParams, true, true);
                }

                // The coin-earned event is sent for every non-test package purchase, not only when
                // pay_count is 1.
                Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(
                        NetworkManager.Instance.userInfo.coin - prevCoin,
                        "Purchased with Real Money", false, true);
                
            }

            // The success step is sent for test purchases as well.
            Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.PURCHASE_SUCCESS, tempReceiptId);

            OnSuccess();

            // 성공했다면, 영수증이 소멸됬기 때문에 내 옆바 에서 영수증 소멸
            if(purchaseReceipt != null)
            {
                ReceiptStash.Instance.RemoveReceipt(purchaseReceipt);
                // Clearing the field means a later reply handled without a fresh
                // CreateReqBuyPackage reports receipt id -1.
                purchaseReceipt = null;
            }
        }
        , (errorCode) =>
        {
            Singleton<FacebookManager>.Instance.SendAppEventIAPFail("HTTP Error " + errorCode);

            OnFail();
        }
        , "8888_START_PACK");
    }

    /// <summary>
    /// Claims a free package with a buy_labor_package, user_info and user_item batch built inline
    /// rather than by a Create method. It uses no store receipt, no stash and no purchase-step
    /// events. Reply handling mirrors SendBuyPacakge: three entries, user info and items refreshed
    /// on their own success, and any failed command routes to OnFail.
    /// </summary>
    public void SendBuyFreePacakge(int pid, System.Action OnSuccess, System.Action OnFail)
    {
        JSONObject jsonReqBuyCoin = new JSONObject();

        jsonReqBuyCoin.AddField("cmd", "buy_labor_package");

        // id값 현재 사용안함
        jsonReqBuyCoin.AddField("id", 0);

        JSONObject paramsJsonReqBuyCoin = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsJsonReqBuyCoin);
        }
        // purchase_type is package even though the command is buy_labor_package.
        paramsJsonReqBuyCoin.AddField("purchase_type","package");
        paramsJsonReqBuyCoin.AddField("pid", pid);
        paramsJsonReqBuyCoin.AddField("device", Singleton<Version_TP>.Instance.Device_Text);         // 현재 실행되고 있는 기기 정보

        jsonReqBuyCoin.AddField("params", paramsJsonReqBuyCoin);

        JSONObject jsonUserInfo = new JSONObject();

        jsonUserInfo.AddField("cmd", "user_info");

        // id값 현재 사용안함
        jsonUserInfo.AddField("id", 1);

        JSONObject userInfoJsonUserInfo = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userInfoJsonUserInfo);
        }

        jsonUserInfo.AddField("params", userInfoJsonUserInfo);



        // 내 아이템 정보 촉구.
        JSONObject jsonGetMyItem = new JSONObject();

        jsonGetMyItem.AddField("cmd", "user_item");
        jsonGetMyItem.AddField("id", 2);

        JSONObject paramsOfGetMyItem = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsOfGetMyItem);
        }

        jsonGetMyItem.AddField("params", paramsOfGetMyItem);


        JSONObject multiJson = new JSONObject();
        multiJson.Add(jsonReqBuyCoin);       //구입 Json
        multiJson.Add(jsonUserInfo);         //User정보 Json
        multiJson.Add(jsonGetMyItem);

        ServerProxy proxy = new ServerProxy();
        // The batch order buy_labor_package, user_info, user_item matches the list[0], list[1] and
        // list[2] reads below.
        proxy.SendMessage(this.serverURL, multiJson.ToString(), Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) =>
        {
            JSONObject jsonObject = new JSONObject(response.DataAsText);

            if (jsonObject == null || jsonObject.list == null || jsonObject.list.Count != 3)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("JsonParsing error");

                OnFail();
                return;
            }

            if (jsonObject.list[0].keys.Contains("success") == false ||
                jsonObject.list[1].keys.Contains("success") == false ||
                jsonObject.list[2].keys.Contains("success") == false)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("GameServer error");

                OnFail();
                return;
            }

            bool isBuyPackageSuccess = jsonObject.list[0]["success"].b;
            bool isUserInfoSuccess = jsonObject.list[1]["success"].b;
            bool isUserItemSuccess = jsonObject.list[2]["success"].b;

            if (isUserInfoSuccess == true)
            {
                SetUserInfo(jsonObject.list[1]["result"]);
            }

            if (isUserItemSuccess == true)
            {
                // 사용자 아이템 정보 갱신
                JSONObject _list = jsonObject.list[2]["result"];
                if (userInfo.myItemList == null)
                {
                    userInfo.myItemList = new List<MyItem_Json>();
                }

                userInfo.myItemList.Clear();

                for (int i = 0; i < _list.list.Count; i++)
                {
                    userInfo.myItemList.Add(ParseMyItem(_list.list[i]));
                }
                CheckInGameItem(userInfo.myItemList);
            }


            if (isBuyPackageSuccess == false || isUserInfoSuccess == false || isUserItemSuccess == false)
            {
                GameUtils.tempStringBuilder.Length = 0;
                GameUtils.tempStringBuilder.Append("GameServer fail");
                if (isBuyPackageSuccess == false) GameUtils.tempStringBuilder.Append(" -BuyPackage");
                if (isUserInfoSuccess == false) GameUtils.tempStringBuilder.Append(" -UserInfo");
                if (isUserItemSuccess == false) GameUtils.tempStringBuilder.Append(" -UserItem");

                Singleton<FacebookManager>.Instance.SendAppEventIAPFail(GameUtils.tempStringBuilder.ToString());

                OnFail();
                return;
            }

            // Only the first-purchase event is sent here, with a price of "0". prevCoin is not
            // updated in this method, so the coin difference is taken against whatever value was
            // last stored, such as by CreateReqBuyPackage.
            if (NetworkManager.Instance.userInfo.pay_count == 1)
            {
                Singleton<FacebookManager>.Instance.SendAppEventPlayerFirstPurchase(
                    NetworkManager.Instance.userInfo.coin - prevCoin,
                    "0", locationID, false, false);
            }

            OnSuccess();
        }
        , (errorCode) =>
        {
            Singleton<FacebookManager>.Instance.SendAppEventIAPFail("HTTP Error " + errorCode);

            OnFail();
        }
        , "8888_START_PACK");
    }

    /// <summary>
    /// Builds the buy_package, user_info and user_item batch for a store purchase. Before
    /// returning, it replaces purchaseReceipt with a PACKAGE receipt for pid, adds it to
    /// ReceiptStash and copies the current coin count into prevCoin. SendBuyPacakge's reply handler
    /// reads both, so this must run before the request is sent. It has no Amazon branch and always
    /// expects a JSON Payload.
    /// </summary>
    private string CreateReqBuyPackage(PurchaseEventArgs _purchaseEvt, string packageId, int pid)
    {
        JSONObject jsonReqBundle = new JSONObject();

        jsonReqBundle.AddField("cmd", "buy_package");
        // id값 현재 사용안함
        jsonReqBundle.AddField("id", 0);

        JSONObject paramsJsonReqBundle = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsJsonReqBundle);
        }
        paramsJsonReqBundle.AddField("purchase_type", "package");
        paramsJsonReqBundle.AddField("pid", pid);
        paramsJsonReqBundle.AddField("device", Singleton<Version_TP>.Instance.Device_Text);         // 현재 실행되고 있는 기기 정보

        // 영수증
        Dictionary<string, object> receipt = (Dictionary<string, object>)JsonReader.Deserialize(_purchaseEvt.purchasedProduct.receipt);

        // 원래는 Payload에 영수증이 담겨 오지만, 이번 본섭 SDK에서는 Payload에 json과 signature가 담겨 옵니다
        Dictionary<string, object> payload = (Dictionary<string, object>)JsonReader.Deserialize((string)receipt["Payload"]);
        // As in CreateReqBuyCoin, the Payload must decode to JSON holding json and signature
        // strings.
        string jsonStr = (string)payload["json"];
        string signaturePay = (string)payload["signature"];

        paramsJsonReqBundle.AddField("signature", signaturePay);
        paramsJsonReqBundle.AddField("signed_data", jsonStr);

        // 영수증 저장
        purchaseReceipt = new Receipt(pid, ReceiptPurchaseType.PACKAGE, jsonStr, signaturePay);
        ReceiptStash.Instance.AddReceipt(purchaseReceipt);
        // prevCoin is taken from userInfo before the reply refreshes it, giving the baseline for
        // the coin-difference events.
        NetworkManager.Instance.prevCoin = NetworkManager.Instance.userInfo.coin;

        jsonReqBundle.AddField("params", paramsJsonReqBundle);

        JSONObject jsonUserInfo = new JSONObject();

        jsonUserInfo.AddField("cmd", "user_info");
        // id값 현재 사용안함
        jsonUserInfo.AddField("id", 1);

        JSONObject userInfoJsonUserInfo = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userInfoJsonUserInfo);
        }

        jsonUserInfo.AddField("params", userInfoJsonUserInfo);



        // 내 아이템 정보 촉구.
        JSONObject jsonGetMyItem = new JSONObject();

        jsonGetMyItem.AddField("cmd", "user_item");
        jsonGetMyItem.AddField("id", 2);

        JSONObject paramsOfGetMyItem = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsOfGetMyItem);
        }

        jsonGetMyItem.AddField("params", paramsOfGetMyItem);


        JSONObject multiJson = new JSONObject();
        multiJson.Add(jsonReqBundle);       //구입 Json
        multiJson.Add(jsonUserInfo);         //User정보 Json
        multiJson.Add(jsonGetMyItem);

        return multiJson.ToString();
    }

    /// <summary>
    /// Replays a stashed coin receipt to the server and maps the reply to OnSuccess or a
    /// RestoreErrorType. It sends no analytics and does not remove the receipt from ReceiptStash.
    /// An HTTP error maps to NETWORK_FAIL, and a reply that is not a two-element array maps to
    /// UNKNOWN.
    /// </summary>
    public void SendRestoreCoin(Receipt receipt, System.Action OnSuccess, System.Action<RestoreErrorType> OnFail)
    {
        string msg = CreateRestoreCoinMessage(receipt);

        UnityEngine.Debug.Log("[STASH] >>> SendRestoreCoin : " + msg);
        ServerProxy proxy = new ServerProxy();

        // The restore uses the same retry settings and final tag as SendBuyCoinSale.
        proxy.SendMessage(this.serverURL, msg, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) =>
        {
            UnityEngine.Debug.Log("[STASH] <<< SendRestoreCoin : " + response.DataAsText);
            JSONObject jsonObject = new JSONObject(response.DataAsText);

            if (jsonObject == null || jsonObject.list == null || jsonObject.list.Count != 2)
            {
                UnityEngine.Debug.Log("[STASH] SendRestoreCoin - parsing failed");
                OnFail(RestoreErrorType.UNKNOWN);
                return;
            }

            bool isBuyCoinSuccess = jsonObject.list[0]["success"].b;
            bool isUserInfoSuccess = jsonObject.list[1]["success"].b;

            // User info is applied before the purchase outcome is checked, so a failed restore can
            // still refresh local user data.
            if (isUserInfoSuccess == true)
            {
                SetUserInfo(jsonObject.list[1]["result"]);
            }

            if (isBuyCoinSuccess == false)
            {
                // The server error code arrives as a string under result.code and is parsed to
                // int. Codes 101 to 106 inclusive are cast directly to RestoreErrorType, so the
                // enum's values in that range must keep matching the server's codes. For example,
                // "103" yields (RestoreErrorType)103, while "107" or "42" yield UNKNOWN.
                int errorCode = int.Parse(jsonObject.list[0]["result"]["code"].str);
                UnityEngine.Debug.Log("[STASH] SendRestoreCoin - Error Code " + errorCode);
                RestoreErrorType rType = RestoreErrorType.UNKNOWN;
                if(errorCode >= 101 && errorCode <= 106)
                {
                    rType = (RestoreErrorType)errorCode;
                }
                OnFail(rType);
                return;
            }

            OnSuccess();
        }
        , (errorCode) =>
        {
            // Any HTTP failure maps to NETWORK_FAIL, and the code itself is not passed on.
            OnFail(RestoreErrorType.NETWORK_FAIL);
        }
        , "8888_COIN_BUY");
    }

    /// <summary>
    /// Builds the same buy_coin plus user_info batch as CreateReqBuyCoin, but from a stored Receipt
    /// rather than a store event. The receipt's id is sent as cid, its signature and signed_data
    /// are reused, and restore is sent as the string "1". Nothing is stashed here.
    /// </summary>
    private string CreateRestoreCoinMessage(Receipt receipt)
    {
        JSONObject jsonReqBuyCoin = new JSONObject();

        jsonReqBuyCoin.AddField("cmd", "buy_coin");

        // id값 현재 사용안함
        jsonReqBuyCoin.AddField("id", 0);

        JSONObject paramsJsonReqBuyCoin = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none"
            && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsJsonReqBuyCoin);
        }
        paramsJsonReqBuyCoin.AddField("purchase_type", "coin");
        paramsJsonReqBuyCoin.AddField("cid", receipt.id);
        paramsJsonReqBuyCoin.AddField("device", Singleton<Version_TP>.Instance.Device_Text);         // 현재 실행되고 있는 기기 정보
        paramsJsonReqBuyCoin.AddField("restore", "1");                                              // 0인 경우 구입 상품 ID에 대한 효과, 1인 경우에는 복구

        paramsJsonReqBuyCoin.AddField("signature", receipt.signature);
        paramsJsonReqBuyCoin.AddField("signed_data", receipt.signed_data);

        jsonReqBuyCoin.AddField("params", paramsJsonReqBuyCoin);

        JSONObject jsonUserInfo = new JSONObject();

        jsonUserInfo.AddField("cmd", "user_info");

        // id값 현재 사용안함
        jsonUserInfo.AddField("id", 1);

        JSONObject userInfoJsonUserInfo = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userInfoJsonUserInfo);
        }

        jsonUserInfo.AddField("params", userInfoJsonUserInfo);

        JSONObject multiJson = new JSONObject();
        multiJson.Add(jsonReqBuyCoin);       //구입 Json
        multiJson.Add(jsonUserInfo);         //User정보 Json

        return multiJson.ToString();
    }

    /// <summary>
    /// Package counterpart of SendRestoreCoin. It expects three reply entries and refreshes user
    /// info and the item list before checking the purchase outcome. Like SendRestoreCoin, it leaves
    /// ReceiptStash untouched.
    /// </summary>
    public void SendRestorePackage(Receipt receipt, System.Action OnSuccess, System.Action<RestoreErrorType> OnFail)
    {
        string msg = CreateRestorePackageMessage(receipt);
        ServerProxy proxy = new ServerProxy();

        proxy.SendMessage(this.serverURL, msg, Singleton<NetworkManager>.Instance.retry, Singleton<NetworkManager>.Instance.connectionTimeout, Singleton<NetworkManager>.Instance.timeout, (response, cmd, retry) =>
        {

            JSONObject jsonObject = new JSONObject(response.DataAsText);

            if (jsonObject == null || jsonObject.list == null || jsonObject.list.Count != 3)
            {
                OnFail(RestoreErrorType.UNKNOWN);
                return;
            }

            bool isBuyPackageSuccess = jsonObject.list[0]["success"].b;
            bool isUserInfoSuccess = jsonObject.list[1]["success"].b;
            bool isUserItemSuccess = jsonObject.list[2]["success"].b;

            if (isUserInfoSuccess == true)
            {
                SetUserInfo(jsonObject.list[1]["result"]);
            }

            // Items are rebuilt the same way as after a purchase, and before the result is
            // checked, so a failed restore can still replace the local item list.
            if (isUserItemSuccess == true)
            {
                // 사용자 아이템 정보 갱신
                JSONObject _list = jsonObject.list[2]["result"];
                if (userInfo.myItemList == null)
                {
                    userInfo.myItemList = new List<MyItem_Json>();
                }

                userInfo.myItemList.Clear();

                for (int i = 0; i < _list.list.Count; i++)
                {
                    userInfo.myItemList.Add(ParseMyItem(_list.list[i]));
                }
                CheckInGameItem(userInfo.myItemList);
            }

            if (isBuyPackageSuccess == false)
            {
                //실패 원인 파싱
                int errorCode = int.Parse(jsonObject.list[0]["result"]["code"].str);

                // Error codes 101 to 106 map onto RestoreErrorType by value; any other code
                // becomes UNKNOWN.
                RestoreErrorType rType = RestoreErrorType.UNKNOWN;
                if (errorCode >= 101 && errorCode <= 106)
                {
                    rType = (RestoreErrorType)errorCode;
                }
                OnFail(rType);
                return;
            }

            OnSuccess();
        }
        , (errorCode) =>
        {
            OnFail(RestoreErrorType.NETWORK_FAIL);
        }
        , "8888_START_PACK");
    }

    /// <summary>
    /// Builds buy_package, user_info and user_item as CreateReqBuyPackage does, but from a stored
    /// Receipt. receipt.id is sent as pid, the saved signature and signed_data are reused, and
    /// restore is "1". It neither stashes a receipt nor updates prevCoin.
    /// </summary>
    private string CreateRestorePackageMessage(Receipt receipt)
    {
        JSONObject jsonReqBundle = new JSONObject();

        jsonReqBundle.AddField("cmd", "buy_package");
        // id값 현재 사용안함
        jsonReqBundle.AddField("id", 0);

        JSONObject paramsJsonReqBundle = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && 
            Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsJsonReqBundle);
        }
        paramsJsonReqBundle.AddField("purchase_type", "package");
        paramsJsonReqBundle.AddField("pid", receipt.id);
        paramsJsonReqBundle.AddField("device", Singleton<Version_TP>.Instance.Device_Text);         // 현재 실행되고 있는 기기 정보
        paramsJsonReqBundle.AddField("restore", "1");                                            // 0인 경우 구입 상품 ID에 대한 효과, 1인 경우에는 복구

        paramsJsonReqBundle.AddField("signature", receipt.signature);
        paramsJsonReqBundle.AddField("signed_data", receipt.signed_data);

        jsonReqBundle.AddField("params", paramsJsonReqBundle);

        JSONObject jsonUserInfo = new JSONObject();

        jsonUserInfo.AddField("cmd", "user_info");
        // id값 현재 사용안함
        jsonUserInfo.AddField("id", 1);

        JSONObject userInfoJsonUserInfo = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref userInfoJsonUserInfo);
        }

        jsonUserInfo.AddField("params", userInfoJsonUserInfo);


        // 내 아이템 정보 촉구.
        JSONObject jsonGetMyItem = new JSONObject();

        jsonGetMyItem.AddField("cmd", "user_item");
        jsonGetMyItem.AddField("id", 2);

        JSONObject paramsOfGetMyItem = new JSONObject();

        if (Singleton<LocalDataManager>.Instance.GetCAUID() != "none" && Singleton<LocalDataManager>.Instance.GetCAUID() != "off")
        {
            AddDeviceAndVersionAndCAUID(ref paramsOfGetMyItem);
        }

        jsonGetMyItem.AddField("params", paramsOfGetMyItem);


        // SendRestorePackage reads the reply entries in this order.
        JSONObject multiJson = new JSONObject();
        multiJson.Add(jsonReqBundle);       //구입 Json
        multiJson.Add(jsonUserInfo);         //User정보 Json
        multiJson.Add(jsonGetMyItem);

        return multiJson.ToString();
    }

    // 최초팝업 표출기록
    public void SendOptivmovePopupShow()
    {
        // Sends a single set_ev_optimove_view command through the shared proxy field rather than a
        // new ServerProxy; SetCMD and SetCAUID fill in the command name and CAUID. The reply is
        // only logged and no error callback is passed, so the caller gets no outcome.
        JSONObject jsonBuyIap = new JSONObject();

        jsonBuyIap.SetCMD("set_ev_optimove_view");

        JSONObject jsonParam = new JSONObject();
        jsonParam.SetCAUID();

        jsonBuyIap.AddField("params", jsonParam);

        proxy.SendMessage(this.serverURL, jsonBuyIap.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
        {
            UnityEngine.Debug.Log(response.DataAsText);
        });
    }

    // 보상수령 기록
    public void SendOptivmoveBonusEarn(int pid, Action OnComplete)
    {
        // Records an Optimove bonus claim for pid. OnComplete is optional and runs only from the
        // reply callback. No error callback is passed, so this method does not invoke OnComplete
        // on an HTTP failure.
        JSONObject jsonBuyIap = new JSONObject();

        jsonBuyIap.SetCMD("set_ev_optimove_bonus");

        JSONObject jsonParam = new JSONObject();
        jsonParam.SetCAUID();
        jsonParam.AddField("pid", pid);
        jsonBuyIap.AddField("params", jsonParam);

        proxy.SendMessage(this.serverURL, jsonBuyIap.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
        {
            UnityEngine.Debug.Log(response.DataAsText);

            if(OnComplete != null)
            {
                OnComplete();
            }
        });
    }

    /// <summary>
    /// Fetches piggy bank info with a single get_piggy_info command. The optional OnFail runs on an
    /// unparsable reply, on a reply whose HasSuccess is false, or on an HTTP error. Otherwise the
    /// piggyInfo field of the first list entry is turned back into a JSON string and deserialized
    /// with Unity's JsonUtility, so PiggyBankInfoResult's serialized field names must match the
    /// server's keys.
    /// </summary>
    public void RequestPiggyBankInfo(Action<PiggyBankInfoResult> OnSuccess, Action OnFail = null)
    {
        JSONObject jsonBuyIap = new JSONObject();

        jsonBuyIap.SetCMD("get_piggy_info");

        JSONObject jsonParam = new JSONObject();
        jsonParam.SetCAUID();
        jsonBuyIap.AddField("params", jsonParam);

        proxy.SendMessage(this.serverURL, jsonBuyIap.ToString(), this.retry, connectionTimeout, timeout, (response, cmd, retry) =>
        {
            UnityEngine.Debug.Log(response.DataAsText);
            JSONObject jsonObject = new JSONObject(response.DataAsText);
            if (jsonObject == null || jsonObject.list == null)
            {
                if(OnFail != null)
                {
                    OnFail();
                }
                return;
            }
            if (jsonObject.HasSuccess() == false)
            {
                if (OnFail != null)
                {
                    OnFail();
                }
                return;
            }

            // JsonUtility skips keys that have no matching field and leaves fields with no
            // matching key at their defaults.
            PiggyBankInfoResult result = JsonUtility.FromJson<PiggyBankInfoResult>(jsonObject.list[0].GetField("piggyInfo").ToString());
            UnityEngine.Debug.Log(jsonObject.list[0].GetField("piggyInfo").ToString());

            OnSuccess(result);
        },
        (result) =>
        {
            if (OnFail != null)
            {
                OnFail();
            }
        });
    }
}

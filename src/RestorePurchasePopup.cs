/*
 * Shows restored purchases from ReceiptStash one receipt at a time, drawing each receipt's rewards
 * as icon slots. ShowPopup takes the list, closes at once if it is null or empty, and sets the
 * index to Count. ShowNextReceipt then steps the index down, removes that receipt and builds its
 * rewards from the server coin or package data. When OK is pressed, the popup fades and shows the
 * next receipt, until none remain and it closes fully. isTween makes show and close requests do
 * nothing while a tween runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RestorePurchasePopup : PopupSingleton<RestorePurchasePopup> {
    public GameObject Switch = null;
    public GameObject Main = null;
    public PopupTween tween = null;
    
    [SerializeField] private List<UIImageTextPair> listIcons = null;
    [SerializeField] private Text txtDesc = null;

    /// <summary>
    /// Rewards of the receipt being shown. Coin amounts are stored under id 9, which the icon step
    /// draws with the coin image.
    /// </summary>
    private List<RewardPair> listItems = new List<RewardPair>();
    
    private bool isTween = false;

    /// <summary>
    /// Filled by reference from ReceiptStash and used up from the end, one receipt per step.
    /// </summary>
    private List<Receipt> listRestored = null; 

    private Receipt currentReceipt = null;

    private int indexCurrentReceipt = 0;
    
    protected RestorePurchasePopup () { }

    public void ShowPopup() {
        if (isTween) { return; }
            
        Singleton<ReceiptStash>.Instance.TryToGetRestoredReceipt(ref listRestored);

        if (listRestored == null || listRestored.Count == 0) {
            UnityEngine.Debug.LogError("listRestored == null");
            ClosePopup();
            return; 
        }
        // Starting at Count lets the first decrement land on the last index. With 3 receipts they
        // are shown at indices 2, 1, 0, and RemoveAt always removes the tail, so no elements
        // shift.
        indexCurrentReceipt = listRestored.Count;
        
        GameUtils.ShowPopupBlocker(true); 
        POPUP_DEFINE.POPUP_STATE = 94;
        
        ShowNextReceipt();
    }

    public void ShowNextReceipt() {
        indexCurrentReceipt--;
        if (indexCurrentReceipt < 0) {
            ClosePopup();
            return;
        }
        
        currentReceipt = listRestored[indexCurrentReceipt];
        listRestored.RemoveAt(indexCurrentReceipt);
        
        listItems.Clear();
        if (currentReceipt.type == ReceiptPurchaseType.COIN) {
            GetCoinInfo(currentReceipt.id);
        } else if (currentReceipt.type == ReceiptPurchaseType.PACKAGE) {
            GetPackageInfo(currentReceipt.id);
        }
        
        // A receipt with no matching server entry or no rewards is skipped by recursing. Once the
        // index passes below zero, the popup closes.
        if (listItems.Count == 0) { ShowNextReceipt(); return; }
        
        int i = 0; 
        for (i = 0; i < listItems.Count; i++) {
            // item (coin 또는 package) icon
            listIcons[i].gameObject.SetActive(true);
            // Coin receipts, and any item with id 9, use package image 8 and the coin count format
            // (true). Every other item uses its own icon.
            if (currentReceipt.type == ReceiptPurchaseType.COIN || listItems[i].id == 9) {
                listIcons[i].Init(
                    Singleton<ImageManager>.Instance.PackageItemImage[8], 
                    GameUtils.RewardCountToString(listItems[i].count, true));
            } else {
                listIcons[i].Init(
                    GameUtils.GetItemIcon(listItems[i].id),
                    GameUtils.RewardCountToString(listItems[i].count, false));
            }
        }
        // listIcons needs at least 9 entries. A package yields at most 9 rewards (coin plus 8
        // bundles). With coin and 2 bundles, slots 0–2 are filled and slots 3–8 are hidden.
        for (; i < 9; i++) {
            listIcons[i].gameObject.SetActive(false);
        }
        
        isTween = true;
        Switch.SetActive(true);
        
        tween.ShowPopup(OnShowPopupCompleted);
    }

    private void OnShowPopupCompleted() {
        isTween = false;
    }

    private void GetCoinInfo(int cid) {
        CoinList_Json item = Singleton<NetworkManager>.Instance.coinList.Find(info => { return info.cid == currentReceipt.id; });
        if (item == null) { return; }
        
        // A coin receipt always produces exactly one reward pair.
        listItems.Add(new RewardPair(9, item.coin));
    }
    
    private void GetPackageInfo(int pid) {
        PackageList_Json item = Singleton<NetworkManager>.Instance.packageList.Find(info => { return info.pid == pid; });
        if (item == null) { return; }
        
        // Each entry is added only when both its id and count are nonzero. Coin first, then
        // bundles 1 to 8, sets the order of the icon slots.
        if (item.coin != 0) {
            listItems.Add(new RewardPair(9, item.coin));
        }
        if (item.bundle_1_id != 0 && item.bundle_1_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_1_id, item.bundle_1_cnt));
        }
        if (item.bundle_2_id != 0 && item.bundle_2_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_2_id, item.bundle_2_cnt));
        }
        if (item.bundle_3_id != 0 && item.bundle_3_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_3_id, item.bundle_3_cnt));
        }
        if (item.bundle_4_id != 0 && item.bundle_4_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_4_id, item.bundle_4_cnt));
        }
        if (item.bundle_5_id != 0 && item.bundle_5_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_5_id, item.bundle_5_cnt));
        }
        if (item.bundle_6_id != 0 && item.bundle_6_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_6_id, item.bundle_6_cnt));
        }
        if (item.bundle_7_id != 0 && item.bundle_7_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_7_id, item.bundle_7_cnt));
        }
        if (item.bundle_8_id != 0 && item.bundle_8_cnt != 0) {
            listItems.Add(new RewardPair(item.bundle_8_id, item.bundle_8_cnt));
        }
    }

    public void OnClickOK() {
        // Index 0 means no receipts remain, so the popup closes fully. Otherwise it fades out and
        // the next receipt is shown, while POPUP_STATE and the blocker stay as they are.
        if (indexCurrentReceipt == 0) {
            ClosePopup();
        } else {
            FadeOutPopup(() => {                
                // The fade bypasses OnClosePopupCompleted, so this callback must clear isTween and
                // hide the Switch itself before the next show tween can start.
                isTween = false; 
                Switch.SetActive(false);
                ShowNextReceipt();
            });
        }
    }
    
    private void FadeOutPopup(System.Action OnComplete) {
        // Repeated OK taps during a running tween are ignored here.
        if (isTween) { return; }                
        
        isTween = true;
        tween.ClosePopup(OnComplete);
    }
    
    public void ClosePopup() {
        if (isTween) { return; }
        
        isTween = true;
        tween.ClosePopup(OnClosePopupCompleted);
    }

    public void OnClosePopupCompleted() {
        isTween = false; 
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        if (POPUP_DEFINE.IsEmpty()) { GameUtils.ShowPopupBlocker(false); }
    }
}

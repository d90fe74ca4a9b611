/*
 * Keeps stored purchase receipts in a JSON file under persistentDataPath and replays them to the
 * server one at a time. AddReceipt appends a receipt and saves at once, and Start loads the file.
 * StartRestore walks the list through Restore, which sends the current receipt via NetworkManager
 * and continues from the success or fail callback, so the walk is a chain of callbacks rather than
 * a loop. Receipts that succeed or fail with a final error are removed and saved, others are
 * skipped and kept, and notifyRestoreFinished fires when the index passes the end. Start,
 * StartRestore and AddReceipt do nothing when use_iap_restore is 0.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ReceiptStash : Singleton<ReceiptStash>
{
    /// <summary>
    /// Assigned in Awake before Start loads from it; SaveReceipts and LoadReceipts both need it set
    /// first.
    /// </summary>
    static string PATH_RECEIPT;
    private ReceiptContainer receiptContainer = new ReceiptContainer();
    private List<Receipt> listRestoredReceipts = new List<Receipt>();
    public Action notifyRestoreFinished;
    /// <summary>
    /// Slot in receiptContainer of the receipt being restored; it advances only when a receipt is
    /// kept, because removing one shifts the next into the same slot.
    /// </summary>
    private int indexCurrentRestoreReceipt;
    /// <summary>
    /// Receipt whose server request is in progress; the callbacks read it for analytics, the
    /// restored list and the package lookup.
    /// </summary>
    private Receipt targetReceipt;

    protected ReceiptStash()
    { }

    void Awake()
    {
        GameObject.DontDestroyOnLoad(Singleton<ReceiptStash>.Instance);
        PATH_RECEIPT = Application.persistentDataPath + "/receipt.json";
    }

    void Start()
    {
        if(IsDisabled())
        {
            Debug.Log("[Stash] disabled");
            return;
        }
        LoadReceipts();
    }

    bool IsDisabled()
    {
        return (GameGlobalData.use_iap_restore == 0);
    }

    public bool IsExistRestoredItems()
    {
        Debug.Log("[Stash] restored recipt count : " + listRestoredReceipts.Count);
        return (listRestoredReceipts.Count > 0);
    }

    public void TryToGetRestoredReceipt(ref List<Receipt> receipts)
    {
        // The caller receives the stash's own list, not a copy, so a later StartRestore clears
        // what it holds.
        receipts = listRestoredReceipts;
    }

    public void StartRestore()
    {
        if(IsDisabled())
        {
            Debug.Log("[Stash] disabled");
            return;
        }
        Debug.Log("[STASH] Start Restore - Receipt count : " + receiptContainer.receipts.Count);
        // Clearing the restored list and resetting the index starts a fresh pass over every stored
        // receipt.
        listRestoredReceipts.Clear();
        indexCurrentRestoreReceipt = 0;
        Restore();
    }

    public void Restore()
    {
        targetReceipt = GetReceipt(indexCurrentRestoreReceipt);
        // A null receipt means the index has reached the count, which ends the pass. Example:
        // receipts A, B, C; A fails with a retryable error so the index moves to 1; B succeeds and
        // is removed, leaving A, C with index 1; C succeeds, leaving A alone with index 1; 1 is
        // not below the count of 1, so the pass ends with A kept.
        if (targetReceipt == null)
        {
            Debug.LogFormat("[Stash] Restore Finish : Remain receipt {0}", receiptContainer.receipts.Count);
            Debug.LogFormat("[Stash] Restore Success receipts : {0}", listRestoredReceipts.Count);
            if(notifyRestoreFinished != null)
            {
                notifyRestoreFinished();
            }
            return;
        }

        Debug.LogFormat("[Stash] Restore {0}/{1}", indexCurrentRestoreReceipt, receiptContainer.receipts.Count);

        Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.RESTORE_REQUEST, targetReceipt.id, string.Empty);

        // select
        if (targetReceipt.type == ReceiptPurchaseType.COIN)
        {
            // exist check
            if(!IsCoinIAPExist(targetReceipt.id))
            {
                // ITEM_INFO_NOT_EXIST is not among the errors that remove a receipt, so a receipt
                // missing from the catalogue is skipped and kept.
                Debug.LogErrorFormat("[Stash] Coin info {0} is not exist", targetReceipt.id);
                OnRestoreFail(RestoreErrorType.ITEM_INFO_NOT_EXIST);
                return;
            }

            Singleton<NetworkManager>.Instance.SendRestoreCoin(targetReceipt, OnRestoreSuccess, OnRestoreFail);
        }
        else if(targetReceipt.type == ReceiptPurchaseType.PACKAGE)
        {
            // exist check
            if (!IsPackageIAPExist(targetReceipt.id))
            {
                Debug.LogErrorFormat("[Stash] Package info {0} is not exist", targetReceipt.id);
                OnRestoreFail(RestoreErrorType.ITEM_INFO_NOT_EXIST);
                return;
            }

            Singleton<NetworkManager>.Instance.SendRestorePackage(targetReceipt, OnRestoreSuccess, OnRestoreFail);
        }
    }

    bool IsCoinIAPExist(int cid)
    {
        return Singleton<NetworkManager>.Instance.coinList.Find(info => info.cid == cid) != null;
    }

    bool IsPackageIAPExist(int cid)
    {
        return Singleton<NetworkManager>.Instance.packageList.Find(info => info.pid == cid) != null;
    }

    void RestoreUnlimitItmes()
    {
        if(targetReceipt == null)
        {
            return;
        }
        if(targetReceipt.type == ReceiptPurchaseType.COIN)
        {
            return;
        }
        // Returns quietly if the network catalogue or the matching package entry is unavailable,
        // since only package bundles are processed here.
        if(Singleton<NetworkManager>.Instance == null || Singleton<NetworkManager>.Instance.packageList == null)
        {
            return;
        }

        var receiptPackageInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => info.pid == targetReceipt.id);
        if(receiptPackageInfo == null)
        {
            return;
        }

        // A package has eight bundle slots; each one is checked, and any slot whose id is 10 has
        // its count passed to GameUtils.SetInfinityLife.
        CheckInfinityType(receiptPackageInfo.bundle_1_id, receiptPackageInfo.bundle_1_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_2_id, receiptPackageInfo.bundle_2_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_3_id, receiptPackageInfo.bundle_3_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_4_id, receiptPackageInfo.bundle_4_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_5_id, receiptPackageInfo.bundle_5_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_6_id, receiptPackageInfo.bundle_6_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_7_id, receiptPackageInfo.bundle_7_cnt);
        CheckInfinityType(receiptPackageInfo.bundle_8_id, receiptPackageInfo.bundle_8_cnt);
    }

    void CheckInfinityType(int iid, int sec)
    {
        if(iid == 10)
        {
            GameUtils.SetInfinityLife(sec);
        }
    }

    void OnRestoreSuccess()
    {
        Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.RESTORE_SUCCES, targetReceipt.id, string.Empty);

        Debug.LogFormat("[Stash] Restore Success {0}/{1}", indexCurrentRestoreReceipt, receiptContainer.receipts.Count);
        // The receipt is recorded and its package bundles applied before removal, because the
        // receipt still has to be readable at this index; after removal the unchanged index
        // already points to the next receipt.
        listRestoredReceipts.Add(targetReceipt);

        // unlimit receipt
        if(targetReceipt.type == ReceiptPurchaseType.PACKAGE)
        {
            RestoreUnlimitItmes();
        }
        
        Debug.LogFormat("[Stash] Remove Restore Success receipt {0}/{1}", indexCurrentRestoreReceipt, receiptContainer.receipts.Count);
        RemoveReceiptByIndex(indexCurrentRestoreReceipt);

        Restore();
    }

    void OnRestoreFail(RestoreErrorType error)
    {
        Debug.Log("[STASH] Restore failed - " + error);

        // These errors remove the receipt for good; any other error increments the index, so the
        // receipt stays stored for a later pass.
        if (error == RestoreErrorType.SERVER_IOS_TRANSACTION_ERROR ||
            error == RestoreErrorType.SERVER_EMPTY_RECEIPT ||
            error == RestoreErrorType.SERVER_DUPLICATED_RECEIPT ||
            error == RestoreErrorType.SERVER_AOS_SSL_ERROR ||
            error == RestoreErrorType.TID_DUPLICATED)
        {
            Debug.LogFormat("[Stash] Remove Restore FAIL receipt {0}/{1}", indexCurrentRestoreReceipt, receiptContainer.receipts.Count);
            Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.RESTORE_ERROR, targetReceipt.id, error.ToString());

            Instance.RemoveReceiptByIndex(indexCurrentRestoreReceipt);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.RESTORE_FAIL, targetReceipt.id, string.Empty);
            indexCurrentRestoreReceipt++;
        }

        Restore();
    }

    public bool IsReceiptExist()
    {
        return (receiptContainer.receipts.Count > 0);
    }

    public Receipt GetReceipt(int index)
    {
        // Returns null for any index at or past the end, which Restore treats as the end of the
        // pass.
        if (receiptContainer.receipts.Count <= index)
            return null;
        return receiptContainer.receipts[index];
    }

    public void RemoveReceipt(Receipt receipt)
    {
        if (receipt == null)
            return;

        if (receiptContainer.receipts.Contains(receipt))
        {
            receiptContainer.receipts.Remove(receipt);
            SaveReceipts();
        }
    }

    public void RemoveReceiptByIndex(int index)
    {
        // An index past the end is ignored and nothing is saved.
        if (index < receiptContainer.receipts.Count)
        {
            receiptContainer.receipts.RemoveAt(index);
            SaveReceipts();
        }
    }

    public void AddReceipt(Receipt receipt)
    {
        if(IsDisabled())
        {
            Debug.Log("[Stash] disabled");
            return;
        }

        if (receipt == null)
            return;

        // The receipt is written to disk right after it is appended, so it survives a restart
        // until a restore removes it.
        Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.IAP_SUCCES, receipt.id, string.Empty);

        receiptContainer.receipts.Add(receipt);
        SaveReceipts();
    }

    void SaveReceipts()
    {
        string json = "";
        // Each change rewrites the whole file; a write error is only logged, and the in-memory
        // list keeps the change.
        json = JsonUtility.ToJson(receiptContainer);
        Debug.Log("[STASH] Save : " + json);

        try
        {
            File.WriteAllText(PATH_RECEIPT, json);
        }
        catch (Exception e)
        {
            Debug.LogError("[STASH] ERROR - Can't save receipts : " + e.Message);
        }
    }

    void LoadReceipts()
    {
        string json = "";
        try
        {
            // A missing or empty file leaves the empty container from the field initializer in
            // place.
            if (!File.Exists(PATH_RECEIPT))
                return;
            json = File.ReadAllText(PATH_RECEIPT);
            Debug.Log("[STASH] Load : " + json);

            if (string.IsNullOrEmpty(json))
                return;

            receiptContainer = JsonUtility.FromJson<ReceiptContainer>(json);
        }
        catch (Exception e)
        {
            Debug.LogError("[STASH] ERROR - Can't load receipts : " + e.Message);

            Debug.Log("[STASH] REMOVE DAMAGED RECEPT!!");
            // The damaged file is emptied, so the next load returns early on the empty text
            // instead of failing to parse again.
            File.WriteAllText(PATH_RECEIPT, string.Empty);
        }
    }
}

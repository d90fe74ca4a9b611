/*
 * Tracks a buy-one-get-one bonus offer. Server data turns the offer on and sets a popup cooldown.
 * Comma-separated strings map purchasable coin and package IDs to their bonus IDs, and qualifying
 * purchases are kept as one history entry. The cooldown counts down through a tick event, and
 * NeedToShowPopup combines activation, cooldown and history. A bonus grant that was not confirmed
 * is saved in PlayerPrefs by SetBonusRestore and reloaded by CheckRestoreExist during Initialize.
 * Restore resends it, and the record is kept until the server answers with any code other than -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ez;

//
//  원스토어 Buy N Get N Event : https://onestore-contents.github.io/iap-3rd-guide/developer/buyngetn/file_1/
//  Buy2Get1는 Buy1 Get1 Event 라고 생각하면 됨
//
public class Buy2Get1Manager
{
    // 쿨타임 2일
    public static int CoolTime = GameConstant.ONE_DAY * 2;
  
    
    // 구매 타입
    public enum Type { NONE = -1, PACKAGE = 0, COIN = 1  }

    /// <summary>
    /// The single remembered purchase that the popup offers again with its bonus; type NONE means
    /// there is nothing to offer.
    /// </summary>
    [Serializable]
    public class PurchaseHistory
    {
        public Type type;
        public int id; // 구입한 상품 ID
        /// <summary>
        /// Compared in SetPurchaseHistory so that only the most expensive qualifying purchase is
        /// kept.
        /// </summary>
        public int price; // 구입한 상품 가격(인앱 product 가격)
        public int bonusID; // 구입한 상품의 보너스 상품 id

        public PurchaseHistory()
        {
            Reset();
        }

        /// <summary>
        /// Setting type to NONE is what makes HasPurchaseHistory false; price 0 lets the next
        /// positive-priced purchase replace it.
        /// </summary>
        public void Reset()
        {
            type = Type.NONE;
            id = 0;
            price = 0;
            bonusID = 0;
        }
    }

    /// <summary>
    /// Set by SetBonusRestore and CheckRestoreExist, cleared by ClearBonusRestore; RestoreNeed
    /// exposes it.
    /// </summary>
    bool restoreExist; // 보상받지 못한 상태로 게임이 꺼졌는지 체크
    Buy2Get1Info info = new Buy2Get1Info(); // 서버로 받은 정보
    PurchaseHistory history = new PurchaseHistory(); // 구입 내역
    private Dictionary<int, int> dicCoinBonus = new Dictionary<int, int>(); // 코인상품별 보너스
    private Dictionary<int, int> dicPackageBonus = new Dictionary<int, int>(); // 패키지 상품별 보너스

    #region Bonus Restore Key
    /// <summary>
    /// The stored value has the form "{type as int}_{id}", so a PACKAGE bonus 7 is saved as "0_7".
    /// </summary>
    readonly string B2G1_RESTORE = "buy2get1_restore"; 
    Type restoreType = Type.NONE;
    int restoreID = -1;
    #endregion

    #region 생성자 Initialize 

    public Buy2Get1Manager()
    {
  
    }
    /// <summary>
    /// Any response code other than 200 returns before activated is set to true, so the cooldown
    /// tick and the restore check are both skipped.
    /// </summary>
    public void Initialize(B2G1Json json)
    {
        info.Reset();

        if( json.code != 200)
        {
            Debug.LogErrorFormat("[B2G1] 초기화 실패 - Code : {0}", json.code);
            return;
        }

        info.activated = true;
        info.coolTime = json.popCoolTime;

        // Only subscribes when the server reports a cooldown still running.
        SubscribeCoolTimeTick();

        CheckRestoreExist();
    }
    #endregion

    #region CoolTime 
    /// <summary>
    /// Unsubscribes first so that repeated calls never attach OnTickCoolTime twice. It then
    /// notifies the server and restarts the full cooldown locally.
    /// </summary>
    public void StartCoolTime()
    {
        UnsubscribeCoolTimeTick();

        if (!info.activated)
            return;

        Singleton<NetworkManager>.Instance.RequestB2G1CooltimeStart();
        info.coolTime = CoolTime;

        SubscribeCoolTimeTick();
    }

    void SubscribeCoolTimeTick()
    {
        if( info.coolTime > 0)
            Singleton<LifeManager>.Instance.OnTicking += OnTickCoolTime;
    }
    void UnsubscribeCoolTimeTick()
    {
        Singleton<LifeManager>.Instance.OnTicking -= OnTickCoolTime;
    }
    /// <summary>
    /// Subtracts elapsed seconds. For example, coolTime 3 with a tick of 5 gives -2, which is
    /// clamped to 0 and stops the ticks. A value of exactly 0 stays subscribed but already ends
    /// IsInCoolTime.
    /// </summary>
    private void OnTickCoolTime(int sec)
    {
        if (info == null)
        {
            UnsubscribeCoolTimeTick();
            return;
        }

        info.coolTime -= sec;
        if (info.coolTime < 0)
        {
            info.coolTime = 0;
            UnsubscribeCoolTimeTick();
        }
    }
    #endregion

    #region InitItemBonusPair 보너스 상품쌍 초기화
    /// <summary>
    /// Parses entries such as "101-201,102-202" into {101→201, 102→201}. Entries whose IDs don't
    /// parse are logged and skipped. A repeated purchase ID keeps its first bonus.
    /// </summary>
    void InitItemBonusPair( Type type, ref Dictionary<int,int> dic, string rawData)
    {
        // Null or empty input returns before Clear, so the previous mapping stays in place.
        if (string.IsNullOrEmpty(rawData))
        {
            return;
        }

        string[] dataList = rawData.Split(',');

        dic.Clear();

        foreach ( string raw in dataList )
        {
            string[] pair = raw.Split('-');

            int puchaseID;
            if( !int.TryParse(pair[0], out puchaseID) )
            {
                Debug.LogErrorFormat("[B2G1] {0} 상품 ID 에러 : {1}", type.ToString(), raw);
                continue;
            }

            int bonusID;
            if (!int.TryParse(pair[1], out bonusID))
            {
                Debug.LogErrorFormat("[B2G1] {0} 보너스 ID 에러: {1}", type.ToString(), raw);
                continue;
            }

            if( dic.ContainsKey(puchaseID) )
            {
                Debug.LogErrorFormat("[B2G1] {0} 중복된 상품 ID  {1}", type.ToString(), puchaseID);
                continue;
            }

            dic.Add(puchaseID, bonusID);
        }
    }

    public void InitCoinBonus(string rawData)
    {
        InitItemBonusPair(Type.COIN, ref dicCoinBonus, rawData);
    }

    public void InitPackageBonus(string rawData)
    {
        InitItemBonusPair(Type.PACKAGE, ref dicPackageBonus, rawData);
    }

    #endregion

    #region 구입 이력
    public bool IsActivated()
    {
        return info.activated;
    }
    public bool IsInCoolTime()
    {
        return info.coolTime > 0;
    }

    public bool HasPurchaseHistory()
    {
        if (history == null)
        {
            return false;
        }

        if (history.type == Type.NONE)
        {
            return false;
        }

        return true;
    }

    public void ResetPurchaseHistory()
    {
        if (history != null)
        {
            history.Reset();
        }
    }

    public PurchaseHistory GetPurchaseHistory()
    {
        return history;
    }

    /// <summary>
    /// Returns -1 for an unknown type, and also when the type is known but the ID is absent.
    /// </summary>
    public int GetBonusItemID(Type type, int id)
    {
        int bonusItemID = -1;

        if( type == Type.COIN )
        {
            // TryGetValue leaves 0 in the out value on a miss, so -1 is restored explicitly.
            if( !dicCoinBonus.TryGetValue(id, out bonusItemID) )
                bonusItemID = -1;
        }
        else if( type == Type.PACKAGE)
        {
            if( !dicPackageBonus.TryGetValue(id, out bonusItemID) )
                bonusItemID = -1;
        }

        return bonusItemID;
    }

    #endregion


    #region 팝업노출여부
    /// <summary>
    /// Checks activation, then the cooldown, then the history, and returns false at the first one
    /// that fails.
    /// </summary>
    public bool NeedToShowPopup()
    {
        if (!IsActivated())
        {
            return false;
        }

        if (IsInCoolTime())
        {
            return false;
        }

        return HasPurchaseHistory();
    }

    /// <summary>
    /// Keeps only the highest-priced purchase. With a stored price of 1200, a 3300 purchase
    /// replaces it, while another 1200 does not, because the comparison is strict.
    /// </summary>
    public void SetPurchaseHistory(Type type, int id, int price)
    {
        int bonusItemID = GetBonusItemID(type, id);
        // The -1 result from GetBonusItemID is rejected here. It covers both an unknown type and
        // an unmapped ID.
        if (bonusItemID == -1)
        {
            return;
        }

        if( history.price < price )
        {
            history.type = type;
            history.id = id;
            history.price = price;
            history.bonusID = bonusItemID;
        }
    }
    #endregion


    #region 보너스받기 요청이 완료 되지 않았는지 체크 // 보너스획득 실패로 인한 복원
    public bool RestoreNeed()
    {
        return restoreExist;
    }
    public void Restore()
    {
        // Resends the bonus that was loaded by CheckRestoreExist or set by SetBonusRestore.
        Singleton<NetworkManager>.Instance.RequestB2G1BonusEarned(restoreType, restoreID, OnRestoreResult );
    }
    /// <summary>
    /// Code 200 clears the record. Any other code except -1 also clears it and reports an error
    /// event. Code -1 only reports, so the record stays for another attempt.
    /// </summary>
    void OnRestoreResult(int code )
    {
        if( code == 200)
        {
            Debug.Log("[B2G1] 보너스 복원 성공 ");
            ClearBonusRestore();
        }
        else if( code != -1)
        {
            ClearBonusRestore();

            Singleton<FacebookManager>.Instance.SendAppEventB2G1Error(code, 1);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventB2G1Error(code, 1);
        }
    }

    public void SetBonusRestore(Type type, int id)
    {
        PlayerPrefs.SetString(B2G1_RESTORE, string.Format("{0}_{1}", (int)type, id) );

        restoreExist = true;
    }
    public void ClearBonusRestore()
    {
        PlayerPrefs.DeleteKey(B2G1_RESTORE);
        restoreExist = false;
    }
    /// <summary>
    /// Any malformed stored value is logged and deleted. A valid value fills restoreType and
    /// restoreID and sets restoreExist.
    /// </summary>
    public void CheckRestoreExist()
    {
        string rawData = PlayerPrefs.GetString(B2G1_RESTORE, string.Empty);
        if (string.IsNullOrEmpty(rawData))
        {
            return;
        }

        string[] pair = rawData.Split('_');
        if (pair.Length != 2)
        {
            Debug.LogError("[B2G1] 복원할 데이터 이상 ");
            ClearBonusRestore();
            return;
        }

        int restoreTypeValue = -1;
        if ( !int.TryParse(pair[0], out restoreTypeValue) )
        {
            Debug.LogError("[B2G1] 복원할 보너스 타입 이상 ");
            ClearBonusRestore();
            return;
        }

        // The parse writes straight into the restoreID field.
        if (!int.TryParse(pair[1], out restoreID))
        {
            Debug.LogError("[B2G1] 복원할 보너스 타입 이상 ");
            ClearBonusRestore();
            return;
        }

        restoreType = (Type)restoreTypeValue;
        restoreExist = true;
    }
    #endregion

}

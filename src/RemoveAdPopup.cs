/*
 * Offers a starter package and a coin pack, with prices from InAppManager and offer data from
 * NetworkManager's server lists. ShowPopup fills both offers first; if either cannot be found it
 * closes instead of showing, otherwise it raises the blocker and runs the show tween. A successful
 * purchase plays a coin fly effect, and the popup closes once that effect has had time to emit.
 * isTween makes show and close calls do nothing while a tween runs. closeForMore decides whether
 * finishing the close hands off to PackageCoinShop or calls ClosePopupHandler here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class RemoveAdPopup : PopupSingleton<RemoveAdPopup> {
    #region Default Variables
    [Header("Default Variables")]
    public GameObject Switch = null;
    public GameObject Main = null;
    public PopupTween tween = null;
    private bool isTween = false;
    #endregion

    #region Popup Variables
    [Header("스타터 패키지")]
    public Text txtStarterCoin = null;
    public List<UIImageTextPair> listPair = null;
    public Text txtStarterPrice = null;

    [Header("코인")]
    public Text txtCoin = null;
    public Text txtCoinPrice = null;
    
    private PackageList_Json packageInfo = null;
    private CoinList_Json coinInfo = null;

    /// <summary>
    /// Called when the close tween finishes. When the popup closes for the shop, the handler is
    /// passed to PackageCoinShop instead and cleared here.
    /// </summary>
    public System.Action ClosePopupHandler = null;

    /// <summary>
    /// Set only by OnClickMore. It is reset when the popup is filled and by OnClickClose, so an
    /// ordinary close never reopens the shop.
    /// </summary>
    private bool closeForMore = false;
    #endregion
    
    protected RemoveAdPopup () { }

    #region Default Popup Methods
    public bool IsTweening { get { return isTween; } }

    public void ShowPopup() {
        if (isTween) { return; }

        // On a failed lookup isTween is still false, so Close runs the close tween and
        // OnClosePopupCompleted resets the popup state and blocker.
        if (!InitPopup()) {
            isTween = false;
            Close();
            return;
        }

        isTween = true;
        POPUP_DEFINE.POPUP_STATE = 100;

        GameUtils.ShowPopupBlocker(true);
        Switch.SetActive(true);
            
        Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(0);
        // Until OnShowPopupCompleted clears isTween, calls to ShowPopup and Close are ignored.
        tween.ShowPopup(OnShowPopupCompleted);
    }

    private bool InitPopup() {
        if (!InitPacakgeItem()) { return false; }
        if (!InitCoinItem()) { return false; }
        
        closeForMore = false;
        
        return true;
    }
    
    private bool InitPacakgeItem() {
        // If the current pid is missing, the lookup is retried with DEFAULT_PID. If the missing
        // pid already is the default, it fails at once because there is nothing to fall back to.
        packageInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => { return info.pid == RemoveAdInfo.pid; });
        if (packageInfo == null)
        {
            Debug.LogErrorFormat("[REMOVE_AD] pid:{0}에 해당하는 상품 정보를 찾을 수 없습니다.", RemoveAdInfo.pid);
            
            if (RemoveAdInfo.pid == RemoveAdInfo.DEFAULT_PID) { return false; }
            
            packageInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => { return info.pid == RemoveAdInfo.DEFAULT_PID; });
        }
        if (packageInfo == null) 
        {
            Debug.LogErrorFormat("[REMOVE_AD] pid:{0}에 해당하는 상품 정보를 찾을 수 없습니다.", RemoveAdInfo.DEFAULT_PID);
            return false;
        }
        
        txtStarterCoin.text = packageInfo.coin.ToString();
        txtStarterPrice.text = Singleton<InAppManager>.Instance.GetProductMoneyString(GameUtils.GetPackageStoreProductID(packageInfo.pid));
        GameUtils.SetPackageItems(ref listPair, ref packageInfo);

        return true;
    }

    private bool InitCoinItem() {
        // Uses the same fallback rule as the package lookup, with cid and DEFAULT_CID.
        coinInfo = Singleton<NetworkManager>.Instance.coinList.Find(info => { return info.cid == RemoveAdInfo.cid; });
        if (coinInfo == null)
        {
            Debug.LogErrorFormat("[REMOVE_AD] cid:{0}에 해당하는 상품 정보를 찾을 수 없습니다.", RemoveAdInfo.cid);
            
            if (RemoveAdInfo.cid == RemoveAdInfo.DEFAULT_CID) { return false; }
            
            coinInfo = Singleton<NetworkManager>.Instance.coinList.Find(info => { return info.cid == RemoveAdInfo.DEFAULT_CID; });
        }
        if (coinInfo == null) 
        {
            Debug.LogErrorFormat("[REMOVE_AD] cid:{0}에 해당하는 상품 정보를 찾을 수 없습니다.", RemoveAdInfo.DEFAULT_CID);
            return false;
        }
        
        txtCoin.text = coinInfo.coin.ToString();
        txtCoinPrice.text = Singleton<InAppManager>.Instance.GetProductMoneyString(GameUtils.GetCoinStoreProductID(coinInfo.cid));
        
        return true;
    }
    
    public void OnShowPopupCompleted() {
        isTween = false;
        
        // The once-per-day key is set only after the show tween completes, so a popup that fails
        // to fill does not use up the day's showing.
        Singleton<LocalDataManager>.Instance.SetOncePerDay(RemoveAdInfo.ONCE_PER_DAY_POPUP_KEY);
    }

    public void OnClickClose() {
        Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(1);
        
        closeForMore = false;
        Close();
    }

    public void OnClickBuyPackage() {
        Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(21);
        
        Singleton<InAppManager>.Instance.PurchasePackageItem(packageInfo.pid,
            () => {                                                    
                // A zero unlimit_life_time means the package grants no unlimited lives. The empty
                // failure callback leaves the popup open and unchanged.
                if (packageInfo.unlimit_life_time != 0) { 
                    GameUtils.SetInfinityLife(packageInfo.unlimit_life_time); 
                }
                Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(22);
                // Close is passed in as the finish action, so the popup closes only after the
                // emission time returned for the coin effect has passed.
                StartCoroutine(ShowCoinFX(packageInfo.coin, txtStarterCoin.transform, Close));
            },
            () => { });
    }
    
    public void OnClickBuyCoin() {
        Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(31);
        
        Singleton<InAppManager>.Instance.PurchaseCoinItem(coinInfo.cid,
            () => {
                Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(32);
                StartCoroutine(ShowCoinFX(coinInfo.coin, txtCoin.transform, Close));
            },
            () => { });
    }

    public void OnClickMore() {
        Singleton<FacebookManager>.Instance.SendAppEventRemoveAdPopup(4);
        
        closeForMore = true;
        Close();
    }

    /// <summary>
    /// Makes the coin counter visible for the current scene, starts the coin effect at the given
    /// transform, waits the emission time the effect returns, then calls OnFinished.
    /// </summary>
    private IEnumerator ShowCoinFX(int coinCount, Transform from, System.Action OnFinished) {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
            Singleton<Lobby>.Instance.SetTopUIDepth(0);
        } else {
            Singleton<GameManager>.Instance.CoinUI.SetActive(true);
        }
        
        float emittTime = GameUtils.ShowCoinEarnFX(coinCount, from.position);

        yield return new WaitForSeconds(emittTime);

        OnFinished();
    }

    public void Close() {
        if (isTween) { return; }
        
        isTween = true;
        // Uses the PopupTween on this object rather than the tween field. OnClosePopupCompleted
        // clears isTween again.
        GetComponent<PopupTween>().ClosePopup(OnClosePopupCompleted);
    }

    public void OnClosePopupCompleted() {
        isTween = false; 
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        
        if (closeForMore) {     
            // The handler moves to the shop and is nulled here, so the check below does not fire
            // it a second time.
            PopupSingleton<PackageCoinShop>.Instance.ShowPopup(ClosePopupHandler); 
            ClosePopupHandler = null;
        }
        // The blocker is hidden only when POPUP_DEFINE reports empty. Otherwise it stays up for
        // whatever remains.
        if (POPUP_DEFINE.IsEmpty()) { GameUtils.ShowPopupBlocker(false); }
        if (ClosePopupHandler != null) { ClosePopupHandler(); }
    }
    #endregion
}

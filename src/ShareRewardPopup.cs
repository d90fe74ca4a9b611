/*
 * Shows the share reward amount and lets the player claim it once. Showing brings the coin display
 * forward (the lobby top UI depth, or the in-game coin UI) so the fly effect lands on a visible
 * counter, and closing reverses that. A claim is ignored once receiveHWShareReward is positive. On
 * server success the coin effect plays, the reward is marked received and the popup closes two
 * seconds later; on failure it closes at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareRewardPopup : PopupSingleton<ShareRewardPopup> {
    public GameObject Switch = null;
    public GameObject Main = null;
    public Text textRewardCoinCount = null;
    private bool isTween = false;
    
    protected ShareRewardPopup() { }

    private void Awake() {
        // Set once in Awake, so a later change to share_function_coin_reward is not shown.
        textRewardCoinCount.text = GameGlobalData.share_function_coin_reward.ToString();
    }

    public void ShowPopup() {
        if (isTween) { return; }
        GameUtils.ShowPopupBlocker(true);
        isTween = true;
        Switch.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 78;

        GetComponent<PopupTween>().ShowPopup(TweenComp);
        
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
            Singleton<Lobby>.Instance.SetTopUIDepth(0);
        } else {
            Singleton<GameManager>.Instance.CoinUI.SetActive(true);
        }
    }

    public void TweenComp() {
        isTween = false;
    }

    public void Close() {
        if (isTween) { return; }

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose() {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        
        if (POPUP_DEFINE.IsEmpty()) { GameUtils.ShowPopupBlocker(false); }

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
            // In the lobby the blocker is hidden here regardless of the IsEmpty check above.
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
        } else {
            Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        }
    }

    public void OnClickClaimButton() {
        // Stops a second claim after a success has set the flag to 1.
        if (Singleton<NetworkManager>.Instance.receiveHWShareReward > 0) { return; }

        // The loading animation stays up until either callback turns it off.
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<NetworkManager>.Instance.ClaimShareReward((int ret) => {
                int emittCount = 1;
                // Integer division by 10. A reward of 50 emits 5 coins, and a reward below 10
                // emits 0. The initial value of 1 is always overwritten.
                emittCount = GameGlobalData.share_function_coin_reward / 10;
                float emittTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(emittCount);
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE) {
                    Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<Lobby>.Instance.CoinPos, Goods.Type.COIN, emittCount, 
                        Singleton<LocalDataManager>.Instance.var.EarnCoinScaleLobby, textRewardCoinCount.transform.position, Singleton<Lobby>.Instance.CoinPos.position,
                        emittTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
                } else {
                    Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<GamePlay>.Instance.CoinPos, Goods.Type.COIN, emittCount,
                        Singleton<LocalDataManager>.Instance.var.EarnCoinScaleInGame, textRewardCoinCount.transform.position, Singleton<GamePlay>.Instance.CoinPos.position,
                        emittTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
                }

                Debug.LogFormat("요청 성공 : {0}", ret);
                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
                Singleton<NetworkManager>.Instance.receiveHWShareReward = 1;

                // Invoke looks Close up by name, so renaming Close breaks this silently. The
                // 2-second delay does not depend on emittTime.
                Invoke("Close", 2.0f);
            }, (int ret) => {
                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
                Close();
                
                Debug.LogFormat("요청 실패 : {0}", ret);
            });
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static fields, so these values last for the whole app session and survive scene loads.
/// </summary>
public class AppEventGlobalData
{
    //구매유도팝업 구조 개편
    public static bool needToSendAppEventBuyMovePopup = false;

    /// <summary>
    /// -1 means no popup type is set.
    /// </summary>
    public static int buyMovePopupType = -1;   //    1 : 스타트, 2 : 상점화살표클릭, 3 : 목숨버튼클릭
    public static bool isBuyMoveCountDownOn = false;

    public static float buyMovePopupBuySec = 0f;   //    구매누르기까지 걸린 시간
    public static float buyMovePopupCloseSec = 0f;   //    창닫기까지 걸린 시간

    public static Coroutine coroutineTimer;
    public static float elapsedTime;
}

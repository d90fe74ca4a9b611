/*
 * Decides at app start whether a COPPA age check and a GDPR consent screen are needed. It combines
 * a country lookup, a server GDPR policy request, and the age and consent values stored in
 * PlayerPrefs. Initialize must run first: it either marks both server checks done from local data,
 * or starts the country and policy requests, whose callbacks set the completion flags.
 * CheckCoppaGDPR then waits for both flags and runs the COPPA age step, and it runs the GDPR step
 * only when the COPPA step reports true. The age comes from the server's birth year and month or
 * else from the device, and it is held in _userAge and ageState; ages saved locally are marked for
 * SyncToServer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dorteria.GDPR;
using UniRx;

public partial class CoppaGDPRChecker : Singleton<CoppaGDPRChecker>
{
    protected CoppaGDPRChecker() { }

    /// <summary>
    /// Key passed to the once-per-day helper; Initialize treats a GetOncePerDay value of 1 as
    /// meaning the age prompt was already shown today.
    /// </summary>
    private readonly string KEY_COPPA_ASK_AGE = "COPPA_ASK_AGE";
    /// <summary>
    /// PlayerPrefs key for ageState stored as an int; only values from -1 to 1 are accepted when it
    /// is read back.
    /// </summary>
    private readonly string KEY_COPPA_AGE_STATE = "COPPA_AGE_STATE";

    public static readonly string SavePPKey = "PPAgree";
    public static int tiltingPP = -1;

    /// <summary>
    /// Set when the server policy defers the age question and no age is known;
    /// ShowReservedCoppaPopup clears it after the popup returns true.
    /// </summary>
    private bool needToAgreeCoppaPolicy = false;
    public bool NeedToAgreeCoppaPolicy { get { return needToAgreeCoppaPolicy; } }

    // 오늘 한번이라도 나이 입력창이 출력됐는가?
    private bool askAgeToday = false;
    public bool AskAgeToday { get { return askAgeToday; } }
    public void SetAskAgeToday()
    {
        askAgeToday = true;
        LocalDataManager.Instance.SetOncePerDay(KEY_COPPA_ASK_AGE);
    }

    private CoppaAgeState ageState = CoppaAgeState.UNKNOWN;
    public CoppaAgeState AgeState { get { return ageState; } }
    // COPPA, GDPR 정책 결정시 사용하는 변수
    private string countryCode = string.Empty;
    private bool isEU = false;
    private bool isUS = false;

    // 현재 사용자 나이
    private int _userAge = -1;
    public int UserAge { get { return _userAge; } }

    // 현재 13세 이상으로 판별되었는지
    public bool IsOver13 { get { return ageState == CoppaAgeState.OVER; } }

    // 서버 나이 정보를 등록해야하는지
    private bool syncToServer = false;

    [HideInInspector]
    public GDPR_Json gdprData = null;

    /// <summary>
    /// Takes a fast path when consent is saved and the device holds a birth date. It sets both
    /// completion flags directly, so no request is made and gdprData stays null. CheckCoppa then
    /// takes its policy-off branch and CheckGDPR its already-accepted branch.
    /// </summary>
    public void Initialize()
    {
        // 각 정책들에 만족하면 서버 통신 필요 없이 패스
        if ( CheckAcceptPP_Local() == true
            && CheckCoppaAgeStateFromDevice() == true ) // Device 시간 이용을 위해 서버체크 없음
        {
            isCountryCheckCompleted = true;
            isGDPRCheckCompleted = true;
        }
        else
        {
            Debug.Log("[GDPR_COPPA] [1. 초기화]");
            NetworkManager.Instance.GetCountryCode(GetCountryCodeResult);
            askAgeToday = (LocalDataManager.Instance.GetOncePerDay(KEY_COPPA_ASK_AGE) == 1) ? true : false;
            // A failing request is handled as policy OFF, so isGDPRCheckCompleted is still set and
            // waitForServerCheck can finish.
            GetGDPR().Subscribe(GetGDPRResult, e =>
            {
                GetGDPRResult(GDPR_ACTIVATE_TYPE.OFF);
            });
        }
    }

    // 최초 설치 유저인지
    private bool IsNRU()
    {
        // An empty CAUID, or the values none or off, counts as a newly installed user.
        string cauid = Singleton<LocalDataManager>.Instance.GetCAUID();
        if (cauid == string.Empty || cauid == "none" || cauid == "off")
            return true;
        return false;
    }

    public bool IsGDPRTargetCountry()
    {
        // Dev builds return true whatever the country lookup produced.
        if (Singleton<Version_TP>.Instance.isDevVersion)
            return true;
        return isEU;
    }

    public bool IsCoppaTargetCountry()
    {
        if (Singleton<Version_TP>.Instance.isDevVersion)
            return true;
        return isEU || isUS;
    }

    public bool IsUS()
    {
        return isUS;
    }

    public bool IsEU()
    {
        return isEU;
    }

    private bool isNeedToShowGDPR = false;

    #region COPPA
    private bool isCountryCheckCompleted = false;
    private bool isGDPRCheckCompleted = false;

    // 서버 체크가 완료될 때까지 대기
    IEnumerator waitForServerCheck(System.Action OnCheckCompleted)
    {
        Debug.Log("[GDPR_COPPA] 국가 체크, GDPR 표시 필요성 체크 대기 - 시작");

        // Polls once per frame; if either the country callback or the GDPR callback never fires,
        // OnCheckCompleted is never called.
        while (isCountryCheckCompleted == false || isGDPRCheckCompleted == false)
            yield return null;

        Debug.Log("[GDPR_COPPA] 국가 체크, GDPR 표시 필요성 체크 대기 - 종료");
        OnCheckCompleted();
    }

    // 국가 체크 결과 처리
    private void GetCountryCodeResult(string code)
    {
        // A null or empty code leaves both isUS and isEU false, but the check is still marked
        // complete.
        if (!string.IsNullOrEmpty(code))
        {
            countryCode = code;
            // The match is exact and case-sensitive, and a code sets at most one of the two region
            // flags.
            if (code.Equals("US"))
            {
                isUS = true;
            }
            else if (GameConstant.listEUCountryCode.Contains(code))
            {
                isEU = true;
            }
        }

        Debug.LogFormat("[GDPR_COPPA] 국가 코드:{0} isEU:{1} isUS:{2}", code, isEU, isUS);

        isCountryCheckCompleted = true;
    }

    // GDPR 활성화 타입 처리
    private void GetGDPRResult(GDPR_ACTIVATE_TYPE activateType)
    {
        Debug.Log("[GDPR_COPPA] [3. GDPR 정책 확인]");
        Debug.Log("[GDPR_COPPA] GDPR 활성화 타입 : " + activateType);
        Debug.Log("[GDPR_COPPA] Is NRU : " + IsNRU());

        // Showing is the default. Only OFF, or NRU_ONLY for a returning user, turns it off, so ALL
        // and any other value keep it on.
        isNeedToShowGDPR = true;
        if (activateType == GDPR_ACTIVATE_TYPE.OFF)
        {
            Debug.Log("[GDPR_COPPA] GDPR 확인 필요 없음 - 꺼짐");
            isNeedToShowGDPR = false;
        }
        else if (activateType == GDPR_ACTIVATE_TYPE.NRU_ONLY)
        {
            if (IsNRU())
            {
                Debug.Log("[GDPR_COPPA] GDPR 확인 필요 - NRU");
                GameGlobalData.gdprNRU = true;
            }
            else
            {
                Debug.Log("[GDPR_COPPA] GDPR 확인 필요 없음 - NRU 아님 ");
                isNeedToShowGDPR = false;
            }
        }
        else
        {
            Debug.Log("[GDPR_COPPA] GDPR 확인 필요 - 모든 유저 대상");
        }

        isGDPRCheckCompleted = true;
    }

    // COPPA 체크
    private void CheckCoppa(System.Action<bool> OnFinishCoppa)
    {
        // Passing true to OnFinishCoppa means continue to the GDPR step, and false means stop
        // after COPPA. The branches run in order: policy off or no server data, country not
        // targeted, prompt already shown today, then the age lookup.
        Debug.Log("[GDPR_COPPA] [5. Coppa 정책 확인]");
        Debug.Log("[GDPR_COPPA] Coppa 정책 타입 : " + (gdprData != null ? gdprData.coppa_policy.ToString() : "null"));

        // COPPA 정책 - OFF
        if (gdprData == null || gdprData.coppa_policy == COPPACPolicyType.OFF)
        {
            Debug.Log("[GDPR_COPPA] 5-1 : COPPA 비활성화 상태");
            OnFinishCoppa(true);
        }
        // 대상 국가 미고려
        else if (IsCoppaTargetCountry() == false)
        {
            Debug.Log("[GDPR_COPPA] 5-2 : COPPA 대상 국가(EU, US) 아님 : " + countryCode);
            OnFinishCoppa(true);
        }
        // 오늘 한번이라도 입력창이 출력됐는가?
        else if (AskAgeToday == true)
        {
            Debug.Log("[GDPR_COPPA] 5-3 : 오늘 나이 물어보기 팝업 출력됨");
            OnFinishCoppa(false);
        }
        else
        {
            // The server age is tried first. When it parses, GetCoppaAgeFromServer also writes it
            // to PlayerPrefs, so the device lookup below runs only when the server gave nothing
            // usable.
            if (UserAge == -1)
            {
                GetCoppaAgeFromServer();
                Debug.Log("[GDPR_COPPA] 서버 나이 : " + UserAge);
            }

            // 서버에 저장된 나이 정보 없음 --> 클라에서 yyyymmdd 설정한 적 있는지 체크
            if (UserAge == -1)
            {
                SetUserAge(GetCoppaAgeFromDevice());
                Debug.Log("[GDPR_COPPA] 기기 나이 : " + UserAge);
            }
            if (UserAge == -1)
            {
                // gdprData cannot be null here, because the first branch already handled null.
                if (gdprData.coppa_policy == COPPACPolicyType.CHECK_AT_LOGIN)
                {
                    Debug.Log("[GDPR_COPPA] 5-4 나이 정보 없음 - 로그인 시점에서 나이 확인");
                    // The popup receives OnFinishCoppa itself, so its result decides whether the
                    // GDPR step runs.
                    PopupSingleton<CoppaPopup2>.Instance.ShowPopup(OnFinishCoppa);
                }
                else
                {
                    Debug.Log("[GDPR_COPPA] 5-5 나이 정보 없음 - 광고 시청 전에 나이 확인");
                    // Defers the age question to ShowReservedCoppaPopup and skips the GDPR step
                    // for now.
                    needToAgreeCoppaPolicy = true;
                    OnFinishCoppa(false);
                }
            }
            else
            {
                Debug.Log("[GDPR_COPPA] 5-6 나이 정보 있음 : " + UserAge);
                // A user aged 13 or more continues to the GDPR step; a younger user ends the flow
                // here.
                if (IsOver13)
                    OnFinishCoppa(true);
                else
                {
                    OnFinishCoppa(false);
                }
            }
        }
    }

    // 서버나 디바이스에서 나이 정보를 가져왔을 때만 호출 가능
    private void SetUserAge(int age)
    {
        // -1 means unknown, and otherwise 13 is the threshold: 12 gives UNDER and 13 gives OVER.
        _userAge = age;
        if (UserAge == -1)
            ageState = CoppaAgeState.UNKNOWN;
        else if (UserAge >= 13)
            ageState = CoppaAgeState.OVER;
        else
            ageState = CoppaAgeState.UNDER;
    }

    private void GetOver13FromDevice()
    {
        // A missing key reads as -1. Only -1, 0 and 1 are cast to CoppaAgeState; any other value
        // is logged and reset to UNKNOWN.
        int state = PlayerPrefs.GetInt(KEY_COPPA_AGE_STATE, -1);
        if (-1 <= state && state <= 1)
            ageState = (CoppaAgeState)state;
        else
        {
            Debug.LogError("[COPPA] Age state value is out of range");
            ageState = CoppaAgeState.UNKNOWN;
        }
    }

    private void SetOver13FromDevice()
    {
        // Stores whatever ageState holds at the moment of the call, so callers must update it
        // first.
        PlayerPrefs.SetInt(KEY_COPPA_AGE_STATE, (int)ageState);
    }

    // agestate 저장되지 않았으면 false
    private bool CheckCoppaAgeStateFromDevice()
    {
        GetOver13FromDevice();
        GetCoppaAgeFromDevice();
        Debug.LogFormat("[COPPA] Device  {0} : {1}", ageState, UserAge);
        // With no stored birth date the age is -1 and the method returns false, which sends
        // Initialize down the network path.
        if (ageState != CoppaAgeState.UNKNOWN && UserAge != -1)
            return true;
        if (UserAge == -1)
            return false;

        if (UserAge >= 13)
            ageState = CoppaAgeState.OVER;
        else
            ageState = CoppaAgeState.UNDER;

        // Persists the state so the stored KEY_COPPA_AGE_STATE agrees with the stored birth date.
        SetOver13FromDevice();
        return true;
    }

    public int GetCoppaAgeFromDevice()
    {
        // Reads the values written by SetCoppaAgeToDevice, and any missing key gives -1. Besides
        // returning the age, this updates _userAge and ageState through SetUserAge.
        int year = PlayerPrefs.GetInt("COPPA_YEAR", -1);
        int month = PlayerPrefs.GetInt("COPPA_MONTH", -1);
        int date = PlayerPrefs.GetInt("COPPA_DATE", -1);
        SetUserAge(CalcAge(year, month, date));

        return UserAge;
    }

    // 서버에서 받아온 나이 정보 체크
    private void GetCoppaAgeFromServer()
    {
        if (gdprData == null) return;
        if (string.IsNullOrEmpty(gdprData.coppa_birth)) return;
        // Expects exactly two comma-separated integers, year then month; any other shape, or a
        // part that does not parse, leaves the age unchanged.
        string[] strings = gdprData.coppa_birth.Split(',');

        // 값이 이상한 경우 설정 방기
        if (strings.Length != 2) return;

        int year = -1;
        int month = -1;

        if (!int.TryParse(strings[0], out year)) return;
        if (!int.TryParse(strings[1], out month)) return;

        // The server holds no day, so the first of the month is used, matching CalcAge.
        const int date = 1;

        // 서버 값을 세팅
        SetUserAge(CalcAge(year, month, date));
        // Copying the server value into PlayerPrefs lets later launches take the device fast path
        // in Initialize.
        SetCoppaAgeToDevice(year, month, date);
    }

    public void SaveCoppaYearMonthByAge(int age)
    {
        // Turns an entered age into a birth date on the first of the current month, that many
        // years back. For 13, the span to today is 13×365 days plus leap days plus the days
        // already passed this month, so CalcAge gives 13 again.
        SaveCoppaYearMonth(DateTime.Now.Year - age, DateTime.Now.Month, 1);
    }

    // 사용한게 연/월 정보 밖에 없음. date는 1로
    public void SaveCoppaYearMonth(int year, int month, int date = 1)
    {
        // SetUserAge runs before SetCoppaAgeToDevice so the stored state is the new one;
        // syncToServer marks the value for the next SyncToServer call.
        SetUserAge(CalcAge(year, month, date));
        SetCoppaAgeToDevice(year, month, date);
        syncToServer = true;
    }

    // 앱 실행 시 
    public void SyncToServer()
    {
        if (!syncToServer)
            return;
        // The flag is cleared before sending, so a locally saved age is sent at most once whatever
        // the result. Only the year and month are sent.
        syncToServer = false;

        int year = PlayerPrefs.GetInt("COPPA_YEAR", -1);
        int month = PlayerPrefs.GetInt("COPPA_MONTH", -1);

        NetworkManager.Instance.SendSetCoppa(year, month, OnResultSendSetCoppa);
    }

    // COPPA 검사를 위해서는 기기에, 나이상태(13세 미만/이상/??)와, 나이(데이터 기간이 지나면 무정확)를 저장해야 함
    public void SetCoppaAgeToDevice(int year, int month, int date)
    {
        PlayerPrefs.SetInt("COPPA_YEAR", year);
        PlayerPrefs.SetInt("COPPA_MONTH", month);
        PlayerPrefs.SetInt("COPPA_DATE", date);
        SetOver13FromDevice();
    }

    // 상위 앱 동작방식 참고 : 설정 실패 해도 넘어감, 서버에서 체크만 함
    private void OnResultSendSetCoppa(bool result)
    {
        // The result is only logged and nothing is retried.
        Debug.Log("SendCoppa - " + result);
    }

    // COPPA에서 나이 확인 동작 이후 호출되어 COPPA_YEAR 계산
    // 사용하는 필드는 date = 1로 고정
    // 기존 상위APP GDPR.Instance.SetCoppaAge와 같은 실패코드 넘어감 방식 참조
    private int CalcAge(int year, int month, int date)
    {
        // A missing part yields -1, which SetUserAge maps to UNKNOWN.
        if (year == -1 || month == -1 || date == -1) return -1;
        date = 1; // date 고정
        // A month outside 1 to 12, or a year outside DateTime's range, makes this constructor
        // throw.
        DateTime dtUser = new DateTime(year, month, date);
        DateTime dtToday = DateTime.Now;
        // Today without the time of day, so the span is a whole number of days.
        DateTime adjustedToday = new DateTime(DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
        // Whole days are divided by 365 and floored: 4,745 days gives 13, while 4,744 days gives
        // 12.99 and so 12.
        int age = (int)System.Math.Floor((adjustedToday - dtUser).TotalDays / 365);
        return age;
    }
    #endregion

    #region GDPR
    /// <summary>
    /// The branches run in order: saved consent, offline, policy not shown, country not targeted,
    /// then the consent popup. The popup receives OnGDPRFinished itself and decides when it runs.
    /// </summary>
    private void CheckGDPR(System.Action OnGDPRFinished)
    {
        Debug.Log("[GDPR_COPPA] [6. GDPR 정책 확인]");

        // 이미 GDPR 동의를 수락했으면 그냥 지나감
        if (CheckAcceptPP_Local())
        {
            GameGlobalData.IsGDPRAccepted = true;
            Debug.Log("[GDPR_COPPA] 6-1. 이미 동의 함");
            OnGDPRFinished();
        }
        else if (Application.internetReachability == NetworkReachability.NotReachable)    // 네트워크에 연결되지 않은 상태
        {
            Debug.Log("[GDPR_COPPA] 6-2. 오프라인 상태 - 동의 상태로 진행 다음 앱 실행시에 다시 확인 ");
            // Neither PlayerPrefs nor IsGDPRAccepted is changed on this branch.
            OnGDPRFinished();
        }
        else if (isNeedToShowGDPR == false)   // GDPRPolicy 활성화 상태 체크 필요
        {
            Debug.Log("[GDPR_COPPA] 6-3. GDPR 표시 대상 아님");
            GameGlobalData.IsGDPRAccepted = true;
            OnGDPRFinished();
        }
        else if (IsGDPRTargetCountry() == false)
        {
            Debug.Log("[GDPR_COPPA] 6-4. GDPR 국가 아님 ");
            // 대상이 아닌나라는 PlayerPrefs 저장 - 최초 체크 후 PlayerPrefs 읽는 방식, 서버에서 체크있는 위치에 배치
            this.SaveAcceptPP();
            OnGDPRFinished();
        }
        else
        {
            Debug.Log("[GDPR_COPPA] 6-5. GDPR 표시 대상!!");
            PopupSingleton<GDPR_Popup>.Instance.ShowPopup(OnGDPRFinished);
        }
    }

    /// <summary>
    /// Records consent in memory, writes 1 under SavePPKey and flags an ACCEPTED upload;
    /// CheckAcceptPP_Local reads that key back, defaulting to 0.
    /// </summary>
    public void SaveAcceptPP()
    {
        GameGlobalData.IsGDPRAccepted = true;
        PlayerPrefs.SetInt(SavePPKey, 1);
        GameGlobalData.UploadGDPR = true;
        GameGlobalData.uploadGDPR_Status = GDPR_STATUS.ACCEPTED;
    }

    public bool CheckAcceptPP_Local()
    {
        return PlayerPrefs.GetInt(SavePPKey, 0) == 1;
    }

    // 온라인 체크 루틴
    IObservable<GDPR_ACTIVATE_TYPE> GetGDPR()
    {
        Debug.Log("[GDPR_COPPA] [2. GDPR 정보 요청]");
        // Each subscription sends its own get_gdpr request. The returned disposable does nothing,
        // so unsubscribing does not cancel the request.
        return Observable.Create<GDPR_ACTIVATE_TYPE>(observer =>
        {
            var request = new JSONObject();
            request.AddField("cmd", "get_gdpr");
            request.AddField("id", 0);

            var requestParams = new JSONObject();
            requestParams.SetCAUID();
            requestParams.AddField("deviceID", SystemInfo.deviceUniqueIdentifier);

            string storeMarket = string.Empty;
            if (Version_TP.Instance.isAmazon)
                storeMarket = "amazon";
            else
                storeMarket = "android";

            if (!string.IsNullOrEmpty(storeMarket)) requestParams.AddField("storeMarket", storeMarket);
            if (!string.IsNullOrEmpty(Version_TP.Instance.versionString))
                requestParams.AddField("appVersion", Version_TP.Instance.versionString);

            request.AddField("params", requestParams);

            NetworkManager.Instance.Request(request, 2.0f).Subscribe(
                result =>
                {
                    if (result.HasSuccess())
                    {
                        Debug.Log("[GDPR_COPPA] [2-1. GDPR 정보 가져오기 성공] ");

                        // A successful reply with no usable list entry, or with an unrecognised
                        // policy, leaves ALL, so the consent screen is shown.
                        GDPR_ACTIVATE_TYPE type = GDPR_ACTIVATE_TYPE.ALL;

                        if (result != null && result.list != null && result.list.Count > 0 && result.list[0] != null)
                        {
                            gdprData = JsonUtility.FromJson<GDPR_Json>(result.list[0].ToString());
                            if (gdprData != null)
                            {
                                // When the company policy is selected but gdpr_dorteria is null,
                                // none of the later policy branches match and type stays ALL.
                                gdprData.Log();

                                // 회사정책인 경우 dorteria 정책을 체크해서 활성화 상태 체크
                                if (gdprData.gdpr_policy == GDPRPolicyType.USE_COMPANY && gdprData.gdpr_dorteria != null)
                                {
                                    Debug.Log(" gdprData.gdpr_policy : 0");
                                    if (gdprData.gdpr_dorteria.status == CompanyGDPRPolicyStatus.OFF)
                                    {
                                        Debug.Log(" gdprData.gdpr_status : off");
                                        type = GDPR_ACTIVATE_TYPE.OFF;
                                    }
                                    else if (gdprData.gdpr_dorteria.status == CompanyGDPRPolicyStatus.NRU)
                                    {
                                        Debug.Log(" gdprData.gdpr_status : Only New user");
                                        type = GDPR_ACTIVATE_TYPE.NRU_ONLY;
                                    }
                                    else if (gdprData.gdpr_dorteria.status == CompanyGDPRPolicyStatus.ALL)
                                    {
                                        Debug.Log(" gdprData.gdpr_status : Show all");
                                        type = GDPR_ACTIVATE_TYPE.ALL;
                                    }
                                }
                                // 앱 GDPR 정책을 따르는 경우 - 신규 / 전체 유저 체크
                                else if (gdprData.gdpr_policy == GDPRPolicyType.NRU)
                                {
                                    Debug.Log(" gdprData.gdpr_policy : 1 - Only New user");
                                    type = GDPR_ACTIVATE_TYPE.NRU_ONLY;
                                }
                                else if (gdprData.gdpr_policy == GDPRPolicyType.ALL)
                                {
                                    Debug.Log(" gdprData.gdpr_policy : 2 - Show all");
                                    type = GDPR_ACTIVATE_TYPE.ALL;
                                }
                                else if (gdprData.gdpr_policy == GDPRPolicyType.OFF)
                                {
                                    Debug.Log(" gdprData.gdpr_policy : 3 - OFF");
                                    type = GDPR_ACTIVATE_TYPE.OFF;
                                }
                            }
                        }
                        observer.OnNext(type);
                    }
                    else
                    {
                        Debug.Log("[GDPR_COPPA] [2-2. GDPR 정보 가져오기 실패]");
                        // Both an unsuccessful reply and an error report OFF, so GetGDPRResult
                        // hides the consent screen.
                        observer.OnNext(GDPR_ACTIVATE_TYPE.OFF);
                    }
                    observer.OnCompleted();
                }
                , e =>
                {
                    Debug.Log("[GDPR_COPPA] [2-2. GDPR 정보 가져오기 실패]");
                    Debug.LogError(e.Message);
                    GDPR_ACTIVATE_TYPE type = GDPR_ACTIVATE_TYPE.OFF;
                    Debug.Log("[GDPR] Activate (Error): " + type);
                    observer.OnNext(type);
                    observer.OnCompleted();
                });

            return Disposable.Create(() => { });
        });
    }
    #endregion

    public void DestroyPopups()
    {
        // 국가 코드 체크 / COPPA / GDPR 중 생성되는 창이 있다면 여기에 추가
    }

    /// <summary>
    /// Must follow Initialize. OnFinished runs once, either after the COPPA step or, when that step
    /// returns true, after the GDPR step.
    /// </summary>
    public void CheckCoppaGDPR(System.Action OnFinished)
    {
        Debug.Log("[GDPR_COPPA] [4. COPPA와 GDPR 처리 시작]");
        StartCoroutine(waitForServerCheck(() =>
        {
            CheckCoppa((needToCheckGDPR) =>
            {
                if (needToCheckGDPR)
                    CheckGDPR(() =>
                    {
                        OnFinished();
                    });
                else
                    OnFinished();
            });
        }));
    }

    // 체크 결과 COPPA 동의가 필요하다면 팝업 출력
    // COPPA 팝업에서 true 리턴시 GDPR 처리 들어간다. 
    public void ShowReservedCoppaPopup(System.Action<bool> OnFinished)
    {
        // Handles the deferred case left by CheckCoppa. A true result clears the flag and runs the
        // GDPR step before OnFinished(true), while false reports straight back.
        PopupSingleton<CoppaPopup2>.Instance.ShowPopup(result =>
        {
            if (result)
            {
                needToAgreeCoppaPolicy = false;
                CheckGDPR(() =>
                {
                    OnFinished(true);
                });
            }
            else
                OnFinished(false);
        });
    }

    public static bool ppSkip = false;
    /// <summary>
    /// COPPAPopup reads this to choose which funnel event number it sends.
    /// </summary>
    public static bool ageSkip = false;
}

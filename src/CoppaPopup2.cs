/*
 * Runs a birth-date picker popup with three scroll columns: month, day and year. ShowPopup stores
 * the caller's callback, builds each column of CoppaScrollItem slots, and attaches a ScrollSnaper
 * to each ScrollRect. When a snapper stops, it reports a slot index, and the matching On*Stop
 * method turns that index into a value, highlights the slot and re-evaluates the OK button. The
 * selected values share one rule: 0 means no usable choice, and OK is shown only when all three
 * are non-zero. OnClickOK saves the date to CoppaGDPRChecker, reports its IsOver13 result through
 * the callback, sends app events and hides the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UI_InfiniteScroll = UnityEngine.UI.Extensions.UI_InfiniteScroll;

public class CoppaPopup2 : PopupSingleton<CoppaPopup2>
{
    /// <summary>
    /// Root object that is activated when the popup is shown and deactivated by Close; the popup
    /// does not destroy itself.
    /// </summary>
    [SerializeField] GameObject Switch;
    [SerializeField] Canvas canvas;
    /// <summary>
    /// Only one of these two objects is active at a time, as chosen by UpdateButtonState: btnON
    /// once a full date is picked, btnOFF otherwise.
    /// </summary>
    [SerializeField] GameObject btnON = null;
    [SerializeField] GameObject btnOFF = null;

    [Header("공통")]
    [SerializeField] GameObject goPrefabItem = null;
    [SerializeField] Color colorText = default(Color);
    [SerializeField] Color colorLine = default(Color);
    /// <summary>
    /// Height of one slot. It is passed to every snapper and also used to compute the starting
    /// scroll offsets, so it must match the prefab's real height.
    /// </summary>
    public float itemHeight = 0;

    [Header("Month")]
    [SerializeField] Transform contentMonth;
    [SerializeField] ScrollRect scrollMonth;
    [SerializeField] Button btnMonthUp = null;
    [SerializeField] Button btnMonthDown = null;

    [Header("Date")]
    [SerializeField] Transform contentDate;
    [SerializeField] ScrollRect scrollDate;
    [SerializeField] Button btnDateUp = null;
    [SerializeField] Button btnDateDown = null;

    [Header("Year")]
    [SerializeField] Transform contentYear;
    [SerializeField] ScrollRect scrollYear;
    [SerializeField] Button btnYearUp = null;
    [SerializeField] Button btnYearDown = null;

    /// <summary>
    /// In each list, the position of a slot is the same index that its snapper reports on stop; the
    /// year list also counts its padding slots.
    /// </summary>
    private List<CoppaScrollItem> listMonthSlot = new List<CoppaScrollItem>();
    private List<CoppaScrollItem> listDateSlot = new List<CoppaScrollItem>();
    private List<CoppaScrollItem> listYearSlot = new List<CoppaScrollItem>();

    /// <summary>
    /// An index of -1 means no slot in that column is highlighted. The drag and button handlers
    /// check for it before un-highlighting a slot.
    /// </summary>
    private int indexSelectedMonth = -1;
    private int indexSelectedDate = -1;
    private int indexSelectedYear = -1;

    /// <summary>
    /// A value of 0 means not chosen. For month and day, 0 is the "----" placeholder slot; for the
    /// year, 0 is set when the divider slot is selected.
    /// </summary>
    private int selectedMonth = 0;
    private int selectedDate = 0;
    private int selectedYear = 0;

    private ScrollSnaper snapperMonth = null;
    private ScrollSnaper snapperDate  = null;
    private ScrollSnaper snapperYear  = null;

    private Action<bool> OnAcceptHandler = null;

    /// <summary>
    /// The year column lists 1900–1971, then a "----" divider in place of 1972, then 1972–2018, so
    /// each year after the divider sits one slot further down.
    /// </summary>
    private readonly int YEAR_MIN = 1900;
    private readonly int YEAR_MAX = 2018;
    private readonly int YEAR_SPLIT = 1972;


    protected CoppaPopup2() {}


    /// <summary>
    /// The callback passed here is called exactly once per answer: false from Close, and the
    /// IsOver13 result from OK.
    /// </summary>
    public void ShowPopup(Action<bool> OnAccept) {
        // Zeroing both offsets makes the popup's RectTransform fill its parent's anchors.
        var goRT = this.gameObject.GetComponent<RectTransform>();
        goRT.offsetMin = Vector2.zero;
        goRT.offsetMax = Vector2.zero;
        
        FacebookManager.Instance.SendAppEventCoppa(FacebookManager.CoppaState.ASK);
        
        OnAcceptHandler = OnAccept;
        this.Initialize();
        // ppSkip only decides which funnel event is sent (ASK or ASK_7); the popup itself behaves
        // the same either way.
        if (!CoppaGDPRChecker.ppSkip)
        {
            FacebookManager.Instance.SendAppEventPPFunnel(FacebookManager.PPFunnelState.ASK);
        }
        else
        {
            FacebookManager.Instance.SendAppEventPPFunnel(FacebookManager.PPFunnelState.ASK_7);
        }
        CoppaGDPRChecker.Instance.SetAskAgeToday();
        Switch.SetActive(true);

    }

    private void Initialize()
    {
        this.InitMonthScroll();
        this.InitDateScroll();
        this.InitYearScroll();
        this.UpdateButtonState();
    }

    /// <summary>
    /// OK stays hidden until the month, day and year are all non-zero, so a placeholder or the
    /// divider blocks confirming.
    /// </summary>
    private void UpdateButtonState()
    {
        if (selectedMonth == 0 || selectedDate == 0 || selectedYear == 0)
        {
            btnON.SetActive(false);
            btnOFF.SetActive(true);
        }
        else
        {
            btnON.SetActive(true);
            btnOFF.SetActive(false);
        }
    }

    /// <summary>
    /// Closing without confirming reports false to the callback and saves nothing.
    /// </summary>
    public void OnClickClose() {

        OnAcceptHandler(false);
        this.Close();
    }
    /// <summary>
    /// The date is saved before IsOver13 is read, so the check is made against the date that was
    /// just picked.
    /// </summary>
    public void OnClickOK()
    {
        CoppaGDPRChecker.Instance.SaveCoppaYearMonth(selectedYear, selectedMonth, selectedDate);

        if (CoppaGDPRChecker.Instance.IsOver13)
        {
            OnAcceptHandler(true);
        }
        else
        {
            OnAcceptHandler(false);

        }

        if (!CoppaGDPRChecker.ppSkip)
        {
            FacebookManager.Instance.SendAppEventPPFunnel(FacebookManager.PPFunnelState.ANSWER);
        }
        else
        {
            FacebookManager.Instance.SendAppEventPPFunnel(FacebookManager.PPFunnelState.ANSWER_8);
        }
        FacebookManager.Instance.SendAppEventCoppa(FacebookManager.CoppaState.AGREE);

        this.Close();
    }

    /// <summary>
    /// Only hides the root object. The slots and snappers that were created stay in place.
    /// </summary>
    private void Close()
    {
        Switch.SetActive(false);

    }


    /// <summary>
    /// Wires the up/down buttons, then builds 2 blank slots, 120 year or divider slots and 2 more
    /// blank slots, for 124 in total. It then adds a clamped snapper and scrolls to the divider.
    /// </summary>
    private void InitYearScroll()
    {
        this.btnYearUp.onClick.RemoveAllListeners();
        this.btnYearUp.onClick.AddListener(OnClickYearUp);
        this.btnYearDown.onClick.RemoveAllListeners();
        this.btnYearDown.onClick.AddListener(OnClickYearDown);

        // The blank slots at each end let the first and last real entries reach the selection
        // position.
        for (int i = 0; i < 2; i++)
        {
            CoppaScrollItem slot = (Instantiate(goPrefabItem) as GameObject).GetComponent<CoppaScrollItem>();
            slot.SetText("", colorText);
            slot.transform.SetParent(contentYear);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            listYearSlot.Add(slot);
        }

        // The loop runs one past YEAR_MAX because the divider takes the place of one year. For
        // example, i = 1972 makes the divider, i = 1973 shows 1972, and i = 2019 shows 2018.
        for (int i = YEAR_MIN; i <= YEAR_MAX+1; i++)
        {
            CoppaScrollItem slot = (Instantiate(goPrefabItem) as GameObject).GetComponent<CoppaScrollItem>();
            int year = i;
            if (year == YEAR_SPLIT)
            {
                slot.SetText("----", colorLine);
                slot.transform.SetParent(contentYear);
                slot.transform.localPosition = Vector3.zero;
                slot.transform.localScale = Vector3.one;
                listYearSlot.Add(slot);
                // The divider lands at list index 2 + (1972 − 1900) = 74, so it starts out as the
                // highlighted year.
                indexSelectedYear = listYearSlot.Count - 1;
            }
            else
            {
                if (year > YEAR_SPLIT)
                {
                    year = year - 1;
                }
                slot.SetText(year.ToString(), colorText);
                slot.transform.SetParent(contentYear);
                slot.transform.localPosition = Vector3.zero;
                slot.transform.localScale = Vector3.one;
                listYearSlot.Add(slot);
            }
        }

        for (int i = 0; i < 2; i++)
        {
            CoppaScrollItem slot = (Instantiate(goPrefabItem) as GameObject).GetComponent<CoppaScrollItem>();
            slot.SetText("", colorText);
            slot.transform.SetParent(contentYear);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            listYearSlot.Add(slot);
        }


        snapperYear = scrollYear.gameObject.AddComponent<ScrollSnaper>();
        snapperYear.itemHeight = itemHeight;
        snapperYear.OnStoped = OnYearStop;
        // The clamp keeps the year snapper's stop index between 2 and Count − 2 (122), so it
        // cannot stop inside the leading padding.
        snapperYear.useClamp = true;
        snapperYear.clampMin = 2;
        snapperYear.clampMax = listYearSlot.Count - 2;
        // When a drag starts, the previous highlight is reset to normal text, so only the slot
        // chosen at the next stop is shown bold.
        snapperYear.OnBeginDrag = () =>
        {
            if (indexSelectedYear != -1)
            {
                listYearSlot[indexSelectedYear].SetBold(false);
                listYearSlot[indexSelectedYear].SetColor(colorText);
            }
        };

        // 1972 − 1900 + 2 = 74, the divider's slot index. The offset of 74 × itemHeight plus half
        // a slot is applied one frame later.
        int splitIndex = YEAR_SPLIT - YEAR_MIN + 2;
        StartCoroutine(this.skipFrame(() =>
        {
            scrollYear.content.anchoredPosition = new Vector2(0, splitIndex * itemHeight + (itemHeight* 0.5f));
        }));
    }


    /// <summary>
    /// Reverses the layout built in InitYearScroll. Indices below 2 are leading padding and are
    /// ignored.
    /// </summary>
    private void OnYearStop(int index)
    {
        if (index < 2)
        {
            return;
        }

        // For example, index 74 gives 1972, which is the divider, so the year becomes 0. Index 75
        // gives 1973, and after the shift below it is reported as 1972.
        int year = YEAR_MIN + index - 2;

        if (year == YEAR_SPLIT)
        {
            selectedYear = 0;
            indexSelectedYear = index;
            listYearSlot[index].SetBold(true);
            listYearSlot[index].SetColor(colorLine);

            UpdateButtonState();
        }
        else
        {
            if (year > YEAR_SPLIT)
            {
                year = year - 1;
            }

            // Index 122, the first trailing blank slot that the clamp allows, maps to 2019 after
            // the shift and is ignored here, so the last real choice is 2018 at index 121.
            if (year > YEAR_MAX)
            {
                return;
            }

            selectedYear = year;
            indexSelectedYear = index;
            listYearSlot[index].SetBold(true);
            listYearSlot[index].SetColor(colorLine);

            UpdateButtonState();
        }
    }

    /// <summary>
    /// Builds 13 slots: the placeholder at index 0, then localized month abbreviations for 1–12. It
    /// also sets up the snapper and an infinite scroll.
    /// </summary>
    private void InitMonthScroll()
    {
        this.btnMonthUp.onClick.RemoveAllListeners();
        this.btnMonthUp.onClick.AddListener(this.OnClickMonthUp);
        this.btnMonthDown.onClick.RemoveAllListeners();
        this.btnMonthDown.onClick.AddListener(this.OnClickMonthDown);

        for (int i = 0; i <= 12; i++)
        {
            CoppaScrollItem slot = (Instantiate(goPrefabItem) as GameObject).GetComponent<CoppaScrollItem>();
            if (i == 0)
            {
                // 앞 공백
                slot.SetText("----", colorLine);
            }
            else
            {
                slot.SetText(Singleton<LocaleManager>.Instance.GetStr(System.String.Format("Popup_Description_Month_Abbreviation_{0:00}", i)), colorText);
            }
            slot.transform.SetParent(contentMonth);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;

            listMonthSlot.Add(slot);
        }

        snapperMonth = scrollMonth.gameObject.AddComponent<ScrollSnaper>();
        snapperMonth.itemHeight = itemHeight;
        snapperMonth.OnStoped = OnMonthStop;
        // Starts on the placeholder, so the first drag or button press un-highlights slot 0.
        indexSelectedMonth = 0;
        snapperMonth.OnBeginDrag = () =>
        {
            if (indexSelectedMonth != -1)
            {
                listMonthSlot[indexSelectedMonth].SetBold(false);
                listMonthSlot[indexSelectedMonth].SetColor(colorText);
            }
        };

        // The month column wraps through UI_InfiniteScroll, so the snapper can report indices
        // beyond 12 or below 0. OnMonthStop folds them back.
        this.scrollMonth.GetComponent<UI_InfiniteScroll>().Init(50);
        StartCoroutine(this.skipFrame( () =>
        {
            scrollMonth.content.anchoredPosition = new Vector2(0, (itemHeight * 0.5f));
        }));
    }

    /// <summary>
    /// Runs the action one frame later, after the slots created in the same frame have been through
    /// a frame. The starting scroll offsets are set this way.
    /// </summary>
    private IEnumerator skipFrame(Action OnComplete)
    {
        yield return null;
        OnComplete();
    }

    /// <summary>
    /// Maps any stop index, including a negative one from the wrapping scroll, onto 0–12 with
    /// modulo 13. The result is used both as the slot index and as the month value.
    /// </summary>
    private void OnMonthStop(int index)
    {
        int newIndex = 0;
        if (index >= 0)
        {
            newIndex = index % 13;
        }
        else
        {
            // Example: −1 gives 13 − 1 = 12. Example: −14 gives 13 − 1 = 12. Example: −13 gives 13
            // − 0 = 13, which is mapped to 0.
            int newIndexTemp = 13 - Math.Abs(index) % 13;
            if (newIndexTemp == 13)
            {
                newIndex = 0;
            }
            else
            {
                newIndex = newIndexTemp;
            }
        }
        indexSelectedMonth = newIndex;
        listMonthSlot[newIndex].SetBold(true);
        listMonthSlot[newIndex].SetColor(colorLine);
        Debug.Log("REAL : " + newIndex);
        this.selectedMonth = newIndex;

        UpdateButtonState();
    }

    /// <summary>
    /// Same scheme as the month column, with 32 slots: the placeholder at index 0 and days 1–31.
    /// </summary>
    private void InitDateScroll()
    {
        this.btnDateUp.onClick.RemoveAllListeners();
        this.btnDateUp.onClick.AddListener(this.OnClickDateUp);
        this.btnDateDown.onClick.RemoveAllListeners();
        this.btnDateDown.onClick.AddListener(this.OnClickDateDown);

        for (int i = 0; i <= 31; i++)
        {
            CoppaScrollItem slot = (Instantiate(goPrefabItem) as GameObject).GetComponent<CoppaScrollItem>();
            if (i == 0)
            {
                slot.SetText("----", colorLine);
            }
            else
            {
                slot.SetText(i.ToString(), colorText);
            }
            slot.transform.SetParent(contentDate);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            listDateSlot.Add(slot);
        }

        snapperDate = scrollDate.gameObject.AddComponent<ScrollSnaper>();
        snapperDate.itemHeight = itemHeight;
        snapperDate.OnStoped = OnDateStop;
        indexSelectedDate = 0;
        snapperDate.OnBeginDrag = () =>
        {
            if (indexSelectedDate != -1)
            {
                listDateSlot[indexSelectedDate].SetBold(false);
                listDateSlot[indexSelectedDate].SetColor(colorText);
            }
        };

        this.scrollDate.GetComponent<UI_InfiniteScroll>().Init(50);
        StartCoroutine(this.skipFrame(() =>
        {
            scrollDate.content.anchoredPosition = new Vector2(0, (itemHeight * 0.5f));
        }));
    }

    /// <summary>
    /// Folds the stop index into 0–31 with modulo 32, in the same way as OnMonthStop. For example,
    /// −1 gives 31 and −32 gives 0. The day is not checked against the chosen month.
    /// </summary>
    private void OnDateStop(int index)
    {
        int newIndex = 0;
        if (index >= 0)
        {
            newIndex = index % 32;
        }
        else
        {
            int newIndexTemp = 32 - Math.Abs(index) % 32;
            if (newIndexTemp == 32)
            {
                newIndex = 0;
            }
            else
            {
                newIndex = newIndexTemp;
            }
        }
        indexSelectedDate = newIndex;
        listDateSlot[newIndex].SetBold(true);
        listDateSlot[newIndex].SetColor(colorLine);
        Debug.Log("REAL : " + newIndex);
        this.selectedDate = newIndex;

        UpdateButtonState();
    }

    /// <summary>
    /// Each up/down handler clears the current highlight and then asks its snapper to step one
    /// slot. The new highlight comes from that column's stop callback.
    /// </summary>
    public void OnClickMonthUp()
    {
        if (indexSelectedMonth != -1)
        {
            listMonthSlot[indexSelectedMonth].SetBold(false);
            listMonthSlot[indexSelectedMonth].SetColor(colorText);
        }
        this.snapperMonth.ScrollUp();
    }

    private void OnClickMonthDown()
    {
        if (indexSelectedMonth != -1)
        {
            listMonthSlot[indexSelectedMonth].SetBold(false);
            listMonthSlot[indexSelectedMonth].SetColor(colorText);
        }
        this.snapperMonth.ScrollDown();
    }

    public void OnClickDateUp()
    {
        if (indexSelectedDate != -1)
        {
            listDateSlot[indexSelectedDate].SetBold(false);
            listDateSlot[indexSelectedDate].SetColor(colorText);
        }
        this.snapperDate.ScrollUp();
    }

    private void OnClickDateDown()
    {
        if (indexSelectedDate != -1)
        {
            listDateSlot[indexSelectedDate].SetBold(false);
            listDateSlot[indexSelectedDate].SetColor(colorText);
        }
        this.snapperDate.ScrollDown();
    }

    public void OnClickYearUp()
    {
        if (indexSelectedYear != -1)
        {
            listYearSlot[indexSelectedYear].SetBold(false);
            listYearSlot[indexSelectedYear].SetColor(colorText);
        }
        this.snapperYear.ScrollUp();
    }

    private void OnClickYearDown()
    {
        if (indexSelectedYear != -1)
        {
            listYearSlot[indexSelectedYear].SetBold(false);
            listYearSlot[indexSelectedYear].SetColor(colorText);
        }
        this.snapperYear.ScrollDown();
    }
}

/// <summary>
/// One text row in a picker column. The popup only changes its text, color and boldness.
/// </summary>
public class CoppaScrollItem : MonoBehaviour
{
    [SerializeField] Text txt;

    /// <summary>
    /// The font is refreshed through LocaleManager after the text is set, and the color is applied
    /// last.
    /// </summary>
    public void SetText(string msg, Color txtColor)
    {
        this.txt.text = msg;
        Singleton<LocaleManager>.Instance.UpdateFont(this.txt);
        this.txt.color = txtColor;
    }

    public void SetColor(Color color)
    {
        this.txt.color = color;
    }

    public void SetBold(bool active)
    {
        this.txt.fontStyle = (active == true) ? FontStyle.Bold : FontStyle.Normal;
    }
}

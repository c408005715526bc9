/*
 * Builds three scrolling columns of day, month and year rows from one text prefab, and turns their
 * scroll offsets into the date that GetDate returns. Each column gets a blank row at the top and
 * bottom, and the content's vertical offset divided by the row height gives the index of the
 * selected entry. The scroll callbacks track whether a list is still moving. Once it stops, the
 * matching Snap method rounds the offset to a whole row and stores the selection. Changing the
 * month or year rebuilds the day column for that month's length.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DatePicker : MonoBehaviour
{

    /// <summary>
    /// Every row is an instance of this prefab, and its height becomes rowHeight, which all the
    /// position math depends on.
    /// </summary>
    public GameObject datePickerTextPrefab;
    /// <summary>
    /// Stays false until the first OnEnable; after that, BuildDateChooser resets the positions
    /// instead of creating the rows again.
    /// </summary>
    bool pickerGenerated = false;

    [Header("Day")]
    public ScrollRect daySR;
    public RectTransform dayContentPanel;
    /// <summary>
    /// The last scroll value seen by DayListChanged(Vector2), compared with the next one to tell
    /// when the list has stopped.
    /// </summary>
    float lastDayListPositionY = 0f;
    bool dayIsInDrag = false;

    [Header("Month")]
    public ScrollRect monthSR;
    public RectTransform monthContentPanel;
    float lastMonthListPositionY = 0f;
    bool monthIsInDrag = false;

    [Header("Year")]
    public ScrollRect yearSR;
    public RectTransform yearContentPanel;
    float lastYearListPositionY = 0f;
    bool yearIsInDrag = false;

    bool isLeapYear;
    /// <summary>
    /// The default of 25 is replaced in OnEnable by the prefab's height.
    /// </summary>
    float rowHeight = 25f;

    [Header("Selected date")]
    public int selectedDay = 1;
    public int selectedMonth = 1;
    /// <summary>
    /// Day and month are 1-based and the year is a full calendar year; GetDate combines the three.
    /// </summary>
    public int selectedYear = 2018;

    /// <summary>
    /// RefreshDayList recomputes this from the selected year and month, so after any refresh it
    /// lies between 28 and 31.
    /// </summary>
    int numberOfDays = 31;
    int numberOfMonths = 12;
    /// <summary>
    /// The year column counts back this many years from the current one, with the newest at the
    /// top.
    /// </summary>
    int numberOfYears = 100;

    /// <summary>
    /// rowHeight must be read before building, because the Create methods size each content panel
    /// from it.
    /// </summary>
    public void OnEnable()
    {
        rowHeight = datePickerTextPrefab.GetComponent<RectTransform>().sizeDelta.y;
        BuildDateChooser();
        pickerGenerated = true;
    }

    public DateTime GetDate()
    {
        // The DateTime constructor throws if the combination is not a real date; RefreshDayList
        // clamps the day to the month's length to prevent that.
        DateTime date = new DateTime(selectedYear, selectedMonth, selectedDay);
        return date;
    }

    public void BuildDateChooser()
    {
        if (!pickerGenerated)
        {
            Debug.Log("BuildDateChooser");
            CreateDayList();
            CreateMonthList();
            CreateYearList();
        }
        else
        {
            // The year and month are reset before RefreshDayList, so the day count is computed for
            // January of the current year.
            ResetYearListPosition();
            ResetMonthListPosition();
            ResetDayListPosition();
            RefreshDayList();
        }
    }

    public void CreateDayList()
    {

        // A blank leading row, together with the blank trailing row, accounts for the +2 in the
        // content height below.
        GameObject dayGO = Instantiate(datePickerTextPrefab, dayContentPanel) as GameObject;
        dayGO.GetComponent<Text>().text = string.Empty;

        for (int i = 0; i < numberOfDays; i++)
        {
            GameObject dayGo = Instantiate(datePickerTextPrefab, dayContentPanel) as GameObject;
            // Single-digit values get a leading zero, e.g. 7 becomes "07".
            if (i + 1 < 10)
            {
                dayGo.GetComponent<Text>().text = "0" + (i + 1).ToString();
            }
            else
            {
                dayGo.GetComponent<Text>().text = (i + 1).ToString();
            }
        }

        GameObject dayGO2 = Instantiate(datePickerTextPrefab, dayContentPanel) as GameObject;
        dayGO2.GetComponent<Text>().text = string.Empty;

        // The height covers every day row plus the two blanks, e.g. 31 days at 25 px gives 33 × 25
        // = 825.
        dayContentPanel.sizeDelta = new Vector2(dayContentPanel.sizeDelta.x, (numberOfDays + 2) * rowHeight);

    }

    void ResetDayListPosition()
    {
        selectedDay = 1;
        dayContentPanel.anchoredPosition = new Vector2(dayContentPanel.anchoredPosition.x, 0);
    }

    void RefreshDayList()
    {
        // DaysInMonth accounts for leap years, e.g. year 2020 and month 2 give 29.
        numberOfDays = DateTime.DaysInMonth(selectedYear, selectedMonth);
        // Clamps a selection such as 31 after a switch to a 30-day month.
        if (selectedDay > numberOfDays)
        {
            selectedDay = numberOfDays;
        }
        DeleteAllFromDayList();
        CreateDayList();

        // Scrolls so the kept day stays selected, e.g. day 15 at a row height of 25 gives y = 350.
        dayContentPanel.anchoredPosition = new Vector2(0, (selectedDay - 1) * rowHeight);
    }

    void DeleteAllFromDayList()
    {
        int childs = dayContentPanel.childCount;
        for (int i = 0; i < childs; i++)
        {
            var item = dayContentPanel.GetChild(i);
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Used as a scroll-value callback. A change under 0.0001 since the last call counts as stopped
    /// and triggers a snap. Any larger change marks a drag, and the mark is cleared again if the
    /// step is under 0.002.
    /// </summary>
    public void DayListChanged(Vector2 pos)
    {
        float dif = 0.0001f;
        if (Mathf.Abs(lastDayListPositionY - pos.y) < dif)
        {
            DaySnap();
        }
        else
        {
            dayIsInDrag = true;
        }
        if (Mathf.Abs(lastDayListPositionY - pos.y) < 0.002)
        {
            dayIsInDrag = false;
        }
        lastDayListPositionY = pos.y;
    }

    /// <summary>
    /// This parameterless overload snaps only when no drag is marked.
    /// </summary>
    public void DayListChanged()
    {
        if (!dayIsInDrag)
        {
            DaySnap();
        }
    }

    void DaySnap()
    {
        // The ScrollRect is disabled while the position is set, so its own update does not move
        // the content during the snap.
        daySR.enabled = false;
        float snapPosY = dayContentPanel.anchoredPosition.y;

        // The remainder past the last whole row, e.g. y 60 with a row height of 25 leaves 10.
        float heightDif = snapPosY % rowHeight;

        // Rounds to the nearest row: a remainder of 10 (under 12.5) snaps down to 50, and a
        // remainder of 15 at y 65 would snap up to 75.
        if (heightDif < rowHeight / 2)
        {
            snapPosY -= heightDif;
        }
        else
        {
            snapPosY = (snapPosY - heightDif) + rowHeight;
        }

        // Converts the row index to a 1-based day, e.g. y 50 gives index 2, which is day 3.
        selectedDay = (int)(snapPosY / rowHeight) + 1;

        dayContentPanel.anchoredPosition = new Vector2(dayContentPanel.anchoredPosition.x, snapPosY);
        daySR.enabled = true;
        dayIsInDrag = false;
    }

    void CreateMonthList()
    {

        GameObject monthGo = Instantiate(datePickerTextPrefab, monthContentPanel) as GameObject;
        monthGo.GetComponent<Text>().text = string.Empty;

        for (int i = 0; i < numberOfMonths; i++)
        {
            GameObject go = Instantiate(datePickerTextPrefab, monthContentPanel) as GameObject;
            if (i + 1 < 10)
            {
                go.GetComponent<Text>().text = "0" + (i + 1).ToString();
            }
            else
            {
                go.GetComponent<Text>().text = (i + 1).ToString();
            }
        }

        GameObject monthGo2 = Instantiate(datePickerTextPrefab, monthContentPanel) as GameObject;
        monthGo2.GetComponent<Text>().text = string.Empty;

        monthContentPanel.sizeDelta = new Vector2(monthContentPanel.sizeDelta.x, (numberOfMonths + 2) * rowHeight);
    }

    void ResetMonthListPosition()
    {
        selectedMonth = 1;
        monthContentPanel.anchoredPosition = new Vector2(monthContentPanel.anchoredPosition.x, 0);
    }

    public void MonthListChanged(Vector2 pos)
    {
        float dif = 0.0001f;
        if (Mathf.Abs(lastMonthListPositionY - pos.y) < dif)
        {
            MonthSnap();
        }
        else
        {
            monthIsInDrag = true;
        }
        if (Mathf.Abs(lastMonthListPositionY - pos.y) < 0.002)
        {
            monthIsInDrag = false;
        }
        lastMonthListPositionY = pos.y;
    }

    public void MonthListChanged()
    {
        if (!monthIsInDrag)
        {
            MonthSnap();
        }
    }

    void MonthSnap()
    {
        monthSR.enabled = false;
        float snapPosY = monthContentPanel.anchoredPosition.y;

        float heightDif = snapPosY % rowHeight;

        if (heightDif < rowHeight / 2)
        {
            snapPosY -= heightDif;
        }
        else
        {
            snapPosY = (snapPosY - heightDif) + rowHeight;
        }

        selectedMonth = (int)(snapPosY / rowHeight) + 1;

        // The day column is rebuilt because the number of days depends on the month just chosen.
        RefreshDayList();

        monthContentPanel.anchoredPosition = new Vector2(monthContentPanel.anchoredPosition.x, snapPosY);
        monthSR.enabled = true;
        monthIsInDrag = false;
    }

    public void CreateYearList()
    {

        GameObject yearGo = Instantiate(datePickerTextPrefab, yearContentPanel) as GameObject;
        yearGo.GetComponent<Text>().text = string.Empty;

        int yearNow = DateTime.Now.Year;
        // Rows run downward from the current year to 99 years earlier.
        for (int i = yearNow; i > yearNow - numberOfYears; i--)
        {
            GameObject go = Instantiate(datePickerTextPrefab, yearContentPanel) as GameObject;
            go.GetComponent<Text>().text = i.ToString();
        }

        GameObject yearGo2 = Instantiate(datePickerTextPrefab, yearContentPanel) as GameObject;
        yearGo2.GetComponent<Text>().text = string.Empty;

        yearContentPanel.sizeDelta = new Vector2(yearContentPanel.sizeDelta.x, (numberOfYears + 2) * rowHeight);
    }

    void ResetYearListPosition()
    {
        selectedYear = DateTime.Now.Year;
        yearContentPanel.anchoredPosition = new Vector2(yearContentPanel.anchoredPosition.x, 0);
    }

    public void YearListChanged(Vector2 pos)
    {
        float dif = 0.0001f;
        if (Mathf.Abs(lastYearListPositionY - pos.y) < dif)
        {
            YearSnap();
        }
        else
        {
            yearIsInDrag = true;
        }
        if (Mathf.Abs(lastYearListPositionY - pos.y) < 0.002)
        {
            yearIsInDrag = false;
        }
        lastYearListPositionY = pos.y;
    }

    public void YearListChanged()
    {
        if (!yearIsInDrag)
        {
            YearSnap();
        }
    }

    void YearSnap()
    {
        yearSR.enabled = false;
        float snapPosY = yearContentPanel.anchoredPosition.y;

        float heightDif = snapPosY % rowHeight;

        if (heightDif < rowHeight / 2)
        {
            snapPosY -= heightDif;
        }
        else
        {
            snapPosY = (snapPosY - heightDif) + rowHeight;
        }

        // Years descend down the list, so the row index is subtracted, e.g. index 3 gives the
        // current year minus 3.
        selectedYear = DateTime.Now.Year - (int)(snapPosY / rowHeight);
        isLeapYear = DateTime.IsLeapYear(selectedYear);

        // The day column is rebuilt because February's length depends on the year.
        RefreshDayList();

        yearContentPanel.anchoredPosition = new Vector2(yearContentPanel.anchoredPosition.x, snapPosY);
        yearSR.enabled = true;
        yearIsInDrag = false;
    }
}

/*
 * Caches three child Text labels in static fields, so that a static call can write a day, a month
 * name and a year to them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowDate : MonoBehaviour
{
    static string[] monthList = new string[12] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
    static Text _day;
    static Text _month;
    static Text _year;
    private void Awake()
    {
        _day = this.transform.GetChild(0).transform.GetComponent<Text>();
        _month = this.transform.GetChild(1).transform.GetComponent<Text>();
        _year = this.transform.GetChild(2).transform.GetComponent<Text>();
    }

    public static void SetTimeInGUI(int day, float month, float year)
    {
        try
        {
            _day.text = day.ToString();
            // Month is 1-based, so 1 shows January. A value outside 1 to 12, or a call before
            // Awake, throws and is swallowed, leaving any labels already written updated.
            _month.text = monthList[(int)month -1];
            _year.text = year.ToString();
        }
        catch { return; }
        return;
    }
}

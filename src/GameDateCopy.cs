/*
 * Plain holder for a date and time down to the minute. The constructor takes day, then year, then
 * month.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

class GameDateCopy
{
    public int day;
    public int year;
    public int month;
    public int hour;
    public int minute;

    public GameDateCopy(int day, int year, int month, int hour, int minute)
    {
        this.day = day;
        this.year = year;
        this.month = month;
        this.hour = hour;
        this.minute = minute;
    }
}

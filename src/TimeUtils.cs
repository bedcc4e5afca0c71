/*
 * Keeps the game clock. DT_Now starts from a network time given to SetNetworkTime and is then
 * advanced locally: one second per AddNowSec1 call, a given amount through AddNowSec, or by the
 * device clock's progress since the last SaveDeviceTime or ReCalcNow. It also holds the next day,
 * week and month boundaries in UTC, each at 01:00 plus a random delay, and the seconds left until
 * the next day. When DT_Now passes the day boundary, all three boundaries are recomputed and
 * SingleMgr.ProcessNewDay is called.
 */
using System;
using UnityEngine;

public class TimeUtils
{
    /// <summary>
    /// Seconds in one to six days; 86400 is one day.
    /// </summary>
    public const int DAY1 = 1 * 86400;
    public const int DAY2 = 2 * 86400;
    public const int DAY3 = 3 * 86400;
    public const int DAY4 = 4 * 86400;
    public const int DAY5 = 5 * 86400;
    public const int DAY6 = 6 * 86400;
    /// <summary>
    /// Device UTC time at the last save, which ReCalcNow uses to measure elapsed time.
    /// </summary>
    protected static DateTime DT_Device = DateTime.UtcNow;
    protected static DateTime DT_Now = DateTime.UtcNow;
    protected static DateTime DT_NextDay = DT_Now;
    protected static DateTime DT_NextWeek = DT_Now;
    protected static DateTime DT_NextMonth = DT_Now;
    /// <summary>
    /// Whole-hour offset of device local time from UTC; adding 0.4 before rounding down absorbs tiny
    /// negative drift between the two clock reads, e.g. 8.9999 becomes 9 and -5.0001 becomes -5.
    /// </summary>
    protected static int I_Locale = (int)Math.Floor((DateTime.Now-DateTime.UtcNow).TotalHours+0.4);
    public static int NextDaySec = 1 * 86400;
    protected static int NextDayRandDelay = 0;    // 다음날 계산 랜덤 시간(0~9 초)

    public static int GetLocale()
    {
        return I_Locale;
    }

    public static IVDataFormat.fDays GetCurDays()
    {
        switch (TimeUtils.NowLocal().DayOfWeek)
        {
            case DayOfWeek.Sunday:    return IVDataFormat.fDays.Sunday;
            case DayOfWeek.Monday:    return IVDataFormat.fDays.Monday;
            case DayOfWeek.Tuesday:   return IVDataFormat.fDays.Tuesday;
            case DayOfWeek.Wednesday: return IVDataFormat.fDays.Wednesday;
            case DayOfWeek.Thursday:  return IVDataFormat.fDays.Thursday;
            case DayOfWeek.Friday:    return IVDataFormat.fDays.Friday;
            case DayOfWeek.Saturday:  return IVDataFormat.fDays.Saturday;
            default:                  return IVDataFormat.fDays.None;
        }
    }

    public static DateTime Now()
    {
        return DT_Now;
    }

    public static DateTime NowLocal()
    {
        // Adds a fixed 9 hours to the game clock; GetCurDays takes the weekday from this value.
        return DT_Now.AddHours(9);
    }

    public static DateTime NextDay()
    {
        return DT_NextDay;
    }

    public static DateTime ToUTCTime(DateTime datetime)
    {
        return datetime.AddHours(-9);
    }

    public static DateTime ToLocalTime(DateTime datetime)
    {
        return datetime.AddHours(9);
    }

    public static void SaveDeviceTime()            // 주기적으로 호출해야 함
    {
        DT_Device = DateTime.UtcNow;
    }

    public static double ReCalcNow()
    {
        DateTime datetime = DateTime.UtcNow;
        TimeSpan timespan = datetime - DT_Device;  // 기기 시간(gmt) - 저장해둔 기기 시간(gmt)으로 지났다고 생각되는 시간

        // If the device clock has not moved forward, including when it was set back, the
        // difference is returned without moving game time or the saved device time.
        if(datetime <= DT_Device)
            return timespan.TotalSeconds;

        DT_Now = DT_Now.AddSeconds(timespan.TotalSeconds);
        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
        DT_Device = datetime;

        // 다음날이 되었으면 보정
        if (DT_Now > DT_NextDay)
        {
            CalcNextDay();
            CalcNextWeek();
            CalcNextMonth();
            NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;

            SingleMgr.ProcessNewDay();
        }
        return timespan.TotalSeconds;
    }

    public static void AddNowSec1()
    {
        DT_Now = DT_Now.AddSeconds(1);

        // Counts down instead of recomputing; the day rolls over when the count reaches 0.
        NextDaySec--;
        if (NextDaySec <= 0)
        {
            CalcNextDay();
            CalcNextWeek();
            CalcNextMonth();
            NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;

            SingleMgr.ProcessNewDay();
        }
    }

    public static void AddNowSec(double time)
    {
        DT_Now = DT_Now.AddSeconds(time);

        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
        if (DT_Now > DT_NextDay)
        {
            CalcNextDay();
            CalcNextWeek();
            CalcNextMonth();
            NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;

            SingleMgr.ProcessNewDay();
        }
    }

    public static TimeSpan ToNextDayRemain()
    {
        // Seconds past 59 roll into minutes and hours; for example 3700 gives 1:01:40.
        return new TimeSpan(0, 0, TimeUtils.NextDaySec);
    }

    private static void CalcNextDay()      // UTC로 한다. 다음날은 UTC 01:00 에 시작
    {
        DateTime datetime = Now();
        // Shifting back an hour puts the boundary at 01:00: at 00:30 the result is 01:00 the same
        // day, and at 05:00 it is 01:00 the next day.
        datetime = datetime.AddHours(-1);
        datetime = datetime.AddDays(1);    // 다음날이 UTC 기준 다음날 01시에 시작함
        datetime = datetime.Date;
        datetime = datetime.AddHours(1);
        DT_NextDay = datetime.AddSeconds(NextDayRandDelay); // 0~9초 추가 지연 
    }

    public static DateTime NextDayUtc()
    {
        return DT_NextDay;
    }

    private static void CalcNextWeek()
    {
        DateTime datetime = Now();
        datetime = datetime.AddHours(-1);
        // Days until the next Monday (DayOfWeek 1). For example, Wednesday gives (1-3+7)%7 = 5,
        // and a Monday after 01:00 gives 0, which becomes 7.
        int iAddDay = (1 - (int)datetime.DayOfWeek + 7) % 7;
        if (iAddDay == 0) iAddDay = 7;
        datetime = datetime.AddDays(iAddDay);    // 다음 주용 NextDay를 계산한다. 월요일 UTC 기준 01시에 시작함
        datetime = datetime.Date;
        datetime = datetime.AddHours(1);
        DT_NextWeek = datetime.AddSeconds(NextDayRandDelay); // 0~9초 추가 지연 
    }

    public static DateTime NextWeekUtc()
    {
        return DT_NextWeek;
    }

    private static void CalcNextMonth()
    {
        DateTime datetime = Now();
        // The hour shift keeps 00:30 on the 1st inside the current month, so the boundary is 01:00
        // that same day.
        datetime = datetime.AddHours(-1);
        datetime = datetime.AddMonths(1);
        datetime = new DateTime(datetime.Year, datetime.Month, 1); // 다음 달 1일 로
        datetime = datetime.AddHours(1);                           // 다음 달 1일 01시
        DT_NextMonth = datetime.AddSeconds(NextDayRandDelay); // 0~9초 추가 지연 
    }

    public static DateTime NextMonthUtc()
    {
        return DT_NextMonth;
    }

    public static void SetNetworkTime(DateTime datetime, bool brecalcnext)
    {
        // A MinValue time is ignored and leaves the clock as it was.
        if (datetime.Equals(DateTime.MinValue))
        {
            return;
        }

        // Unity's int Range excludes its upper bound, which is why 10 is passed.
        if (brecalcnext) NextDayRandDelay = UnityEngine.Random.Range(0, 10);    // 0~9초 추가 지연

        DT_Now = datetime;

        CalcNextDay();
        CalcNextWeek();
        CalcNextMonth();
        NextDaySec = (int)(DT_NextDay - DT_Now).TotalSeconds;
    }
}

using System;
using System.Globalization;
using System.Numerics;
using IVDataFormat;
using UnityEngine;

/// <summary>
/// Numbers are written the same way whatever the device's culture.
/// </summary>
public static class FormatString
{
    /// <summary>
    /// Unit letters for each group of three digits; past T they go aa, ab, ... az, ba, ...
    /// </summary>
    static readonly string[] STR_Units = { "", "K", "M", "B", "T" };

    /// <summary>
    /// A table text whose braces don't match its arguments is shown as written rather than
    /// throwing inside UI code.
    /// </summary>
    public static string StringFormat(string fmt, params object[] args)
    {
        if (fmt == null)
            return null;

        try
        {
            return string.Format(CultureInfo.InvariantCulture, fmt, args);
        }
        catch (FormatException)
        {
            return fmt;
        }
    }

    public static string CombineAllString(params string[] strs)
    {
        return string.Concat(strs);
    }

    public static string CombineAll(params object[] objs)
    {
        return string.Concat(objs);
    }

    public static void PrintLog(string str)
    {
        Debug.Log(str);
    }

    public static string TextTimeSec(int sec)
    {
        if (sec < 0)
            sec = 0;

        int hour = sec / 3600;
        int min = sec / 60 % 60;
        int s = sec % 60;

        if (hour > 0)
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hour, min, s);

        return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", min, s);
    }

    public static string TextInt(int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static string TextInt2(int value)
    {
        return value.ToString("D2", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Shortens a big number to one decimal and a unit letter, for example 1550 gives "1.5K". The
    /// decimal is cut, not rounded, so the text never shows more than the value.
    /// </summary>
    public static string BigIntString1(BigInteger value)
    {
        if (value.Sign < 0)
            return "-" + BigIntString1(-value);

        if (value < 1000)
            return value.ToString(CultureInfo.InvariantCulture);

        int group = (value.ToString(CultureInfo.InvariantCulture).Length - 1) / 3;
        BigInteger tenths = value * 10 / BigInteger.Pow(1000, group);

        return CombineAll(tenths / 10, ".", tenths % 10, GetUnit(group));
    }

    static string GetUnit(int group)
    {
        if (group < STR_Units.Length)
            return STR_Units[group];

        int index = group - STR_Units.Length;
        return CombineAll((char)('a' + index / 26), (char)('a' + index % 26));
    }

    public static string TextLeftTimeDH(DateTime end)
    {
        // TimeUtils.Now is UTC; a date parsed with an offset comes in as local time.
        if (end.Kind == DateTimeKind.Local)
            end = end.ToUniversalTime();

        TimeSpan left = end - TimeUtils.Now();
        if (left < TimeSpan.Zero)
            left = TimeSpan.Zero;

        if (left.Days > 0)
            return StringFormat(LocalizationText.GetText("time_dh"), left.Days, left.Hours);

        return StringFormat(LocalizationText.GetText("time_hm"), left.Hours, left.Minutes);
    }

    /// <summary>
    /// AtkBase and HpBase are flat numbers; every other effect is a rate on the 1,000,000 scale
    /// shown as a percent, for example 1500000 gives "+150%".
    /// </summary>
    public static string TextEffectTitleValue(eEffectType type, long value)
    {
        string title = LocalizationText.GetText(CombineAll("efc", (int)type));
        if (type == eEffectType.None)
            return title;

        string sign = value < 0 ? "" : "+";
        switch (type)
        {
            case eEffectType.AtkBase:
            case eEffectType.HpBase:
                return CombineAll(title, " ", sign, value.ToString("N0", CultureInfo.InvariantCulture));
            default:
                return CombineAll(title, " ", sign, (value / 10000.0).ToString("0.##", CultureInfo.InvariantCulture), "%");
        }
    }

    /// <summary>
    /// Currency-like goods are named by "currency" + id, the keys the goods info panel uses too.
    /// Any other goods by "goods" + type + "_" + id.
    /// </summary>
    public static string GetGoodsName(int type, int id)
    {
        switch ((eItemType)type)
        {
            case eItemType.Credit:
            case eItemType.Cash:
            case eItemType.TicketEnhance:
                return LocalizationText.GetText(CombineAll("currency", id));
            default:
                return LocalizationText.GetText(CombineAll("goods", type, "_", id));
        }
    }

    /// <summary>
    /// The text of "cond_" + condition name, with the target value as {0}. A stage id is area * 100
    /// + stage, so stage texts also get the area as {1} and the stage as {2}.
    /// </summary>
    public static string TextCondition(eCondition cond, int value)
    {
        string fmt = LocalizationText.GetText(CombineAll("cond_", cond));
        if (cond == eCondition.StageClear)
            return StringFormat(fmt, value, value / 100, value % 100);

        return StringFormat(fmt, value);
    }

    /// <summary>
    /// "progress/target", the progress capped at the target. A stage clear is done or not, so it
    /// shows 0/1 or 1/1, with the same strict check as DataHandler.isClearAchievements.
    /// </summary>
    public static string TextConditionRate(nAchivement achive)
    {
        int cur = DataHandler.GetAchievementValue(achive);
        int target = achive.condValue;

        if (achive.condition == eCondition.StageClear)
            return cur > target ? "1/1" : "0/1";

        if (cur > target)
            cur = target;

        return CombineAll(TextInt(cur), "/", TextInt(target));
    }
}

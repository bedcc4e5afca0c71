/*
 * Keeps the content data on the device and hands out day and week keys, goods helpers, dungeon
 * records and rows of the content tables. PlayContent loads once and, when its dayKey is from an
 * earlier game day, clears the daily quest claims and the pass claim; each reset stamps today and
 * saves. The table getters read rows by table name and look one up by its key field.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using IVDataFormat;

public static partial class DataHandler
{
    /// <summary>
    /// Key of the content data in the play data save.
    /// </summary>
    const string ES3_Content = "content";

    static nPlayContent playContent;

    /// <summary>
    /// Read from the device on first use; day counters left from an earlier day start again.
    /// </summary>
    public static nPlayContent PlayContent
    {
        get
        {
            if (playContent == null)
            {
                // A new nPlayContent is used when nothing is saved yet.
                playContent = ES3.Load(ES3_Content, Global.ES3_PlayDatas, new nPlayContent());
                if (playContent.dayKey < GetDayKey())
                {
                    ResetDailyQuestClear();
                    ResetPassClaim();
                }
            }
            return playContent;
        }
    }

    /// <summary>
    /// The content data stays on the device; the server save does not carry it.
    /// </summary>
    public static void SaveContent()
    {
        ES3.Save(ES3_Content, PlayContent, Global.ES3_PlayDatas);
    }

    /// <summary>
    /// The game day: it starts at 01:00 UTC, as the daily reset does.
    /// </summary>
    public static DateTime GetDayKey()
    {
        // Taking off an hour moves the day's start to 01:00: at 00:30 it is still the previous
        // day.
        return TimeUtils.Now().AddHours(-1).Date;
    }

    /// <summary>
    /// The start of the game week: Monday 01:00 UTC, as the weekly reset.
    /// </summary>
    public static DateTime GetWeekKey()
    {
        DateTime day = GetDayKey();
        // Steps back to Monday: Sunday goes back 6 days, Monday 0 and Wednesday 2.
        return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
    }

    public static void ResetDailyQuestClear()
    {
        PlayContent.dailyQuestClear.Clear();
        PlayContent.dayKey = GetDayKey();
        SaveContent();
    }

    public static void ResetPassClaim()
    {
        PlayContent.passClaimed = false;
        PlayContent.dayKey = GetDayKey();
        SaveContent();
    }

    public static bool UseGoods(int id, BigInteger cnt)
    {
        // When the goods are short, the count stays unchanged and false is returned; otherwise the
        // new count is marked for saving.
        if (GetGoods(id) < cnt)
            return false;
        Goods.goods[id] = GetGoods(id) - cnt;
        IsNeedDataSave = true;
        return true;
    }

    public static nGoods[] ToGoods(nReward[] rewards, int times)
    {
        nGoods[] goods = new nGoods[rewards.Length];
        for (int i = 0; i < rewards.Length; i++)
            goods[i] = new nGoods { propertyType = rewards[i].rewardType, propertyId = rewards[i].rewardId, propertyCount = rewards[i].rewardCount * times };
        return goods;
    }

    public static nPlayBuff GetPlayBuff() { return PlayBuff; }

    public static nPlayDungeon GetPlayDungeon(DungeonMgr.DungeonKind kind)
    {
        switch (kind)
        {
            case DungeonMgr.DungeonKind.GoldDG: return PlayDgGold;
            case DungeonMgr.DungeonKind.EnhanceStoneDG: return PlayDgReinStone;
            case DungeonMgr.DungeonKind.PetDG: return PlayDgPet;
            case DungeonMgr.DungeonKind.AwakenStoneDG: return PlayDgAwakenStone;
            case DungeonMgr.DungeonKind.AwakenDG: return PlayDgAwaken;
            // Any other kind, such as GuardianDG, has no record, so AddDungeonTry does nothing for
            // it.
            default: return null;
        }
    }

    public static void AddDungeonTry(DungeonMgr.DungeonKind kind)
    {
        nPlayDungeon dungeon = GetPlayDungeon(kind);
        if (dungeon == null)
            return;
        // Each try counts one and marks the data for saving.
        dungeon.totalTry++;
        IsNeedDataSave = true;
    }

    public static Dictionary<int, nPlayItem> GetProfileTitles() { return sysProfileTitle; }
    public static Dictionary<int, nPlayItem> GetProfileIcons() { return sysProfileIcon; }

    /// <summary>
    /// A repeat quest's claims; the list is indexed by id - 1, so it is grown up to id.
    /// </summary>
    public static nPlayQuest GetPlayQuestRepeat(int id)
    {
        // With one entry, asking for id 3 first adds entries 2 and 3.
        while (playQuestRepeat.Count < id)
            playQuestRepeat.Add(new nPlayQuest { id = playQuestRepeat.Count + 1 });
        return playQuestRepeat[id - 1];
    }

    public static dMission[] GetDailyQuests() { return LoadRows<dMission>("DailyQuest"); }
    public static dMission GetDailyQuest(int id) { return Find(LoadTable<dMission>("DailyQuest", r => r.id), id); }
    public static dMission[] GetRepeatQuests() { return LoadRows<dMission>("RepeatQuest"); }
    public static dMission GetRepeatQuest(int id) { return Find(LoadTable<dMission>("RepeatQuest", r => r.id), id); }
    public static dMission GetGrowQuest(int id) { return Find(LoadTable<dMission>("GrowQuest", r => r.id), id); }

    public static dContentReward[] GetAttends() { return LoadRows<dContentReward>("Attend"); }
    public static dContentReward[] GetPassSteps() { return LoadRows<dContentReward>("Pass"); }
    public static dContentReward GetBoxReward(int id) { return Find(LoadTable<dContentReward>("BoxReward", r => r.id), id); }
    public static dContentReward GetEventTrade(int id) { return Find(LoadTable<dContentReward>("EventTrade", r => r.id), id); }

    /// <summary>
    /// Ad buffs are looked up by kind, the same index AdBuffMgr uses for its slots.
    /// </summary>
    public static dAdBuff GetAdBuff(int kind) { return Find(LoadTable<dAdBuff>("AdBuff", r => r.kind), kind); }
    public static dEfcAddCost GetEfcAddCost(int type) { return Find(LoadTable<dEfcAddCost>("EfcAddCost", r => r.type), type); }

    /// <summary>
    /// A reroll's price with ilocked lines locked; past the table's last entry the last one holds.
    /// </summary>
    public static int GetEfcAddCostValue(int type, int ilocked)
    {
        dEfcAddCost row = GetEfcAddCost(type);
        if (row == null || row.costs == null || row.costs.Length == 0)
            return 0;
        // With costs 10, 20 and 40, five locked lines cost 40; no row or no prices give 0.
        return row.costs[Math.Min(ilocked, row.costs.Length - 1)];
    }

    public static dPointEnhance GetPointEnhance(int id) { return Find(LoadTable<dPointEnhance>("PointEnhance", r => r.id), id); }
    public static dPvpRew[] GetPvpRewards() { return LoadRows<dPvpRew>("PvpReward"); }
}

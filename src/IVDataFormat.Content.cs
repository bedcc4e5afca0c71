using System;
using System.Collections.Generic;

namespace IVDataFormat
{
    /// <summary>
    /// A row of rewards by id: an attendance day, a pass step, a box's contents or an event trade.
    /// cost is what the row takes (event points for a trade), 0 where nothing is paid.
    /// </summary>
    [Serializable]
    public class dContentReward
    {
        public int id;
        public int cost;
        public nReward[] rewards;
    }

    /// <summary>
    /// An ad buff's value on the 1,000,000 rate scale at level 1, and what each level adds.
    /// kind is an eBattleBuffKind.
    /// </summary>
    [Serializable]
    public class dAdBuff
    {
        public int kind;
        public long value;
        public long valueInc;
    }

    /// <summary>
    /// What a reroll of extra effects costs, by the number of locked lines (costs[0] with none
    /// locked). type is the slot's owner: 200 gear, 241 pet, 250 guardian, 0 awakening; group is
    /// the extra-ability group the reroll draws from.
    /// </summary>
    [Serializable]
    public class dEfcAddCost
    {
        public int type;
        public int group;
        public int goodsId;
        public int[] costs;
    }

    /// <summary>
    /// A level-point stat (the key of DataHandler.GetCharLvPoint): the value each level adds and
    /// the price of the next level, cost + costInc x (level - 1) of goodsId.
    /// </summary>
    [Serializable]
    public class dPointEnhance
    {
        public int id;
        public eEffectType effectType;
        public long valueInc;
        public int goodsId;
        public int cost;
        public int costInc;
    }

    [Serializable]
    public class nPlayContent
    {
        /// <summary>The day (from the 01:00 UTC reset) the day's counters below belong to.</summary>
        public DateTime dayKey;
        public List<int> dailyQuestClear = new List<int>();
        public bool passClaimed;
        public int passStep;

        public DateTime attendDay;
        public int attendCnt;

        public List<int> growQuestClear = new List<int>();
        public List<int> seenTitles = new List<int>();
        public List<int> seenIcons = new List<int>();

        /// <summary>The start of the PvP week the tries count in.</summary>
        public DateTime pvpWeek;
        public int pvpWeekTry;
    }
}

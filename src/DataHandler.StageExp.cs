/*
 * Looks up stage, area-monster and dungeon-reward rows, and levels the player up from the Exp
 * table. AddPlayerExp spends experience level by level, with the last row's cost applying past the
 * table's end, then saves the user and marks the data for a server save.
 */
using System.Numerics;
using IVDataFormat;

public static partial class DataHandler
{
    public static dStage GetStage(int stage) { return Find(LoadTable<dStage>("Stage", r => r.id), stage); }
    public static dStage[] GetStages() { return LoadRows<dStage>("Stage"); }
    /// <summary>
    /// lv starts at 1, so level 1 reads rewards[0]. An unknown kind has no row to read from.
    /// </summary>
    public static nReward[] GetDungeonReward(DungeonMgr.DungeonKind kind, int lv) { return Find(LoadTable<dDungeonReward>("DungeonReward", r => r.kind), (int)kind).rewards[lv - 1]; }
    public static dAreaMonster GetAreaMonster(int area) { return Find(LoadTable<dAreaMonster>("AreaMonster", r => r.id), area); }

    /// <summary>
    /// Levels past the table's last row need as much as its last row.
    /// </summary>
    public static BigInteger GetNeedExp(int lv)
    {
        dExp[] rows = LoadRows<dExp>("Exp");
        dExp row = Find(LoadTable<dExp>("Exp", r => r.lv), lv);
        if (row == null)
            row = rows[rows.Length - 1];
        return row.exp;
    }

    public static bool AddPlayerExp(BigInteger exp)
    {
        bool blvup = false;
        PlayData.playerExp += exp;
        BigInteger need = GetNeedExp(PlayData.playerLv);
        // One call can raise several levels. With 250 experience at a level needing 100 and a next
        // level needing 120, the loop ends two levels up with 30 left. The need > 0 check stops an
        // endless loop when a row's cost is zero or below.
        while (need > 0 && PlayData.playerExp >= need)
        {
            PlayData.playerExp -= need;
            PlayData.playerLv++;
            blvup = true;
            need = GetNeedExp(PlayData.playerLv);
        }
        PlayData.Save();
        IsNeedDataSave = true;
        return blvup;
    }
}

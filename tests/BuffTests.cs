/*
 * Checks BuffMgr's totals. Each test either loads fresh play data into BuffMgr.Instance through
 * SetBuffStats or builds a standalone BuffMgr with base attack 1000 and HP 10000, then adds
 * sources and compares the totals. Amounts are millionths, so 100000 is 10%, and rates such as
 * gold drop start at 1,000,000.
 */
using System.Numerics;
using IVDataFormat;
using Xunit;

/// <summary>
/// The character's stats: BuffMgr's totals from the player's data and from each source.
/// </summary>
public class BuffTests : TestBase
{
    public BuffTests()
    {
        // xUnit makes a new instance for each test, so every test starts from fresh play data.
        DataHandler.InitPlayData();
    }

    static BuffMgr NewBuff()
    {
        var buff = new BuffMgr();
        buff.InitExtra();
        // The base values go in with false and are totalled once by CalcAllStat.
        buff.ChangeCharStat(eEffectType.AtkBase, 1000, false);
        buff.ChangeCharStat(eEffectType.HpBase, 10000, false);
        buff.CalcAllStat();
        return buff;
    }

    [Fact]
    public void LoadedPlayersEnhancementLevelPointsAndGearGiveTheTotals()
    {
        DataHandler.GetCharStat(1).level = 6;
        DataHandler.GetCharLvPoint(1).level = 3;
        DataHandler.PlayData.weapon = 1;
        DataHandler.SetBuffStats();
        BuffMgr buff = BuffMgr.Instance;
        // (100 + 5*20 enhancement + 2*100 level points) * 1.2 weapon * 1.05 costume * 1.01 passive.
        Assert.Equal(new BigInteger(509), buff.GetCharAtk());
        Assert.Equal(new BigInteger(1010), buff.GetCharHp());
        // Battle power weighs attack five times: 509 × 5 + 1010 = 3555.
        Assert.Equal(buff.GetCharAtk() * 5 + buff.GetCharHp(), buff.GetBattlePower());

        // A reload sets the same sources again rather than adding them twice.
        DataHandler.SetBuffStats();
        Assert.Equal(new BigInteger(509), BuffMgr.Instance.GetCharAtk());
    }

    [Fact]
    public void EachSourceChangesItsTotalByItsRule()
    {
        BuffMgr buff = NewBuff();
        buff.SetGearLv(201, 100000, false);
        buff.SetGearEquip(201, eEffectType.AtkBase, 50000, true);
        Assert.Equal(new BigInteger(1550), buff.GetCharAtk());

        // An extra line replaces the line before it.
        buff.SetGearExtra(201, 0, eEffectType.AtkBase, 100000, true);
        buff.SetGearExtra(201, 0, eEffectType.CrtDam, 200000, true);
        Assert.Equal(new BigInteger(1550), buff.GetCharAtk());
        Assert.Equal(200000f, buff.GetCharCrtDam());

        buff.SetGearTreasure(eEffectType.HpBase, 10000, true);
        Assert.Equal(new BigInteger(11000), buff.GetCharHp());

        buff.AddCostumeEfc(eEffectType.HpBase, 100000, true);
        buff.AddTitleEfc(eEffectType.HpBase, 100000, true);
        // Costume and title each multiply: 11000 × 1.1 × 1.1 = 13310. Removing the costume's 10%
        // leaves 11000 × 1.1 = 12100.
        Assert.Equal(new BigInteger(13310), buff.GetCharHp());
        buff.AddCostumeEfc(eEffectType.HpBase, -100000, true);
        Assert.Equal(new BigInteger(12100), buff.GetCharHp());

        buff.ChangePassiveStat(eEffectType.GoldDropRate, 300000, true);
        // Rates add to the 1,000,000 base, so 300000 more gives 1,300,000.
        Assert.Equal(1300000f, buff.GetGoldDropRate());

        buff.SetSkillLv(500000);
        Assert.Equal(1500000f, buff.GetSkillDamage());

        // Relic stats start again at each reset, dungeon gold included.
        for (int i = 0; i < 2; i++)
        {
            buff.RelicStatReset();
            buff.ChangeRelicStat(eEffectType.DgGoldBonus, 200000, true);
        }
        Assert.Equal(1200000f, buff.GetDgGoldBonus());

        buff.AwakenReset();
        buff.ChangeAwakenStat(eEffectType.AtkBase, 100000, true);
        // Awakening's 10% multiplies the earlier 1550, giving 1705.
        Assert.Equal(new BigInteger(1705), buff.GetCharAtk());
    }

    [Fact]
    public void AdBuffAndHotTimeRaiseWhileOnAndAreGoneAfter()
    {
        BuffMgr buff = NewBuff();
        buff.OnAdBuff(eEffectType.AtkBuff, 1000000, true);
        buff.OnAdBuff(eEffectType.GoldDropRate, 500000, true);
        // 1000000 is +100%, which doubles 1000. GetCharAtkExcAd leaves the ad buff out.
        Assert.Equal(new BigInteger(2000), buff.GetCharAtk());
        Assert.Equal(new BigInteger(1000), buff.GetCharAtkExcAd());
        Assert.Equal(1500000f, buff.GetGoldDropRate());
        buff.OffAdBuff(eEffectType.AtkBuff, true);
        buff.OffAdBuff(eEffectType.GoldDropRate, true);
        Assert.Equal(new BigInteger(1000), buff.GetCharAtk());
        Assert.Equal(1000000f, buff.GetGoldDropRate());

        // Event row 5 is the hot time: +50% gold, +100% exp, +20% chest.
        buff.OnHotTime();
        Assert.Equal(1500000f, buff.GetGoldDropRate());
        Assert.Equal(2000000f, buff.GetExpDropRate());
        // The chest rate starts from 0, so it shows the +20% alone.
        Assert.Equal(200000f, buff.GetChestDropRate());
        buff.OffHotTime();
        Assert.Equal(1000000f, buff.GetGoldDropRate());
    }

    [Fact]
    public void ACopyHasTheSameTotalsAndChangesAloneFromItsSource()
    {
        BuffMgr buff = NewBuff();
        buff.ChangePassiveStat(eEffectType.SkillCool, 100000, true);
        buff.SetPetLv(100000, false);
        buff.SetPetEquip(0, eEffectType.HpBase, 50000, eEffectType.None, 0, eEffectType.None, 0, true);
        BuffMgr copy = BuffMgr.CopyBuffMgr(buff);
        Assert.Equal(buff.GetCharAtk(), copy.GetCharAtk());
        Assert.Equal(buff.GetCharHp(), copy.GetCharHp());
        Assert.Equal(buff.GetSkillCooldownReduce(), copy.GetSkillCooldownReduce());

        copy.ChangeCharStat(eEffectType.AtkBase, 5000, true);
        // The copy's base is set to 5000 rather than added to 1000, and the source keeps 1000.
        Assert.Equal(new BigInteger(5000), copy.GetCharAtk());
        Assert.Equal(new BigInteger(1000), buff.GetCharAtk());
    }
}

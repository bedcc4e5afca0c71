/*
 * Keeps one character's stat inputs, grouped by where they come from, and turns them into cached
 * totals such as attack, HP, speeds, drop rates, skill values and dungeon bonuses. Setter methods
 * take effect-type values from enhancement, level points, awakening, gear, treasures, pets,
 * costumes, titles, PvP tiers, ads, hot time, guardians and relics, and store them in per-source
 * fields or dictionaries. Many of them take a brecalc flag: true rebuilds only the totals for that
 * effect type through CalcCharStat, and false leaves the totals stale until CalcAllStat runs.
 * InitExtra must run before CalcCharStat or any extra-line setter, because gear and pet extras are
 * read from dictionaries that InitExtra creates. Battle power is not refreshed by the stat
 * calculation, so CalcBattlePower has to be called after the totals it reads are current.
 */
using System;
using System.Numerics;
using System.Collections.Generic;

public class BuffMgr
{
    /// <summary>
    /// Shared instance created by Init. CopyBuffMgr returns separate instances and never assigns
    /// this field.
    /// </summary>
    public static BuffMgr Instance;

    /// <summary>
    /// Only CalcBattlePower sets this. It stays at its last value until that method is called
    /// again.
    /// </summary>
    System.Numerics.BigInteger battlePower;
    System.Numerics.BigInteger totalAtk;
    System.Numerics.BigInteger totalHp;
    /// <summary>
    /// Attack with the ad buff applied. CalcCharStat writes it together with totalAtk, so the two
    /// only differ by the ad factor.
    /// </summary>
    System.Numerics.BigInteger totalAtkAd;
    /// <summary>
    /// Drop-rate and dungeon totals. CalcCharStat sets them, and most of them carry 1000000 as
    /// their neutral base, as the formulas below show.
    /// </summary>
    float CharStageGold;
    float CharStageExp;
    float CharStageChest;
    float CharStagePetBox;
    float CharDgGoldBonus;
    float CharDgReinStoneBonus;
    float CharDgPetBonus;
    float CharDgAwakenStoneBonus;
    float totalMov;
    float totalSpd;
    float totalCrtDam;
    /// <summary>
    /// Copied from enhanceCrtRate by a narrowing cast. It stays 0 until a CrtRate value reaches
    /// ChangeCharStat and a recalc runs.
    /// </summary>
    int totalCrtRate;
    float totalSkillDmg;
    float totalSkillCool;
    float totalHpHealSec;
    float totalEnemyAtk;
    float totalEnemyHp;

    /// <summary>
    /// Enhancement inputs. ChangeCharStat replaces these values rather than adding to them.
    /// enhanceMov and enhanceSpd are read in the sums, but ChangeCharStat never writes them.
    /// </summary>
    long enhanceAtkBase = 0;
    long enhanceHpBase = 0;
    long enhanceMov = 0;
    long enhanceSpd = 0;
    long enhancePierce = 0;
    long enhanceCrtDam = 0;
    long enhanceCrtRate = 0;

    /// <summary>
    /// Level-point inputs. ChangeCharLvPoint replaces each one with the value it is given.
    /// </summary>
    long lvPointAtkBase = 0;
    long lvPointHpBase = 0;
    long lvPointCrtDam = 0;
    long lvPointMov = 0;
    long lvPointSpd = 0;
    long lvPointPierce = 0;

    long lvPointStageGold = 0;
    long lvPointStageExp = 0;
    long lvPointStageChest = 0;
    long lvPointStagePetBox = 0;

    /// <summary>
    /// Awakening inputs. ChangeAwakenStat adds into them and AwakenReset clears them, except
    /// awakenAtkBuffDg, which only ChangeAwakenDungeonStat replaces.
    /// </summary>
    long awakenAtkBase = 0;
    long awakenHpBase = 0;
    long awakenAtkBuff = 0;
    long awakenAtkBuffDg = 0;
    long awakenHpBuff = 0;
    long awakenStageGold = 0;
    long awakenStageExp = 0;
    long awakenStageChest = 0;
    long awakenStagePetBox = 0;
    long awakenMov = 0;
    long awakenSpd = 0;
    long awakenPierce = 0;
    long awakenCrtDam = 0;
    long awakenSkillDmg = 0;
    long awakenSkillCool = 0;
    long awakenHealSec = 0;

    /// <summary>
    /// Gear level for each gear key, all starting at 0. The level is used as an extra share on a
    /// 1000000 scale. For example, base 5000 at level 200000 gives 5000 * 1200000 / 1000000 = 6000.
    /// </summary>
    Dictionary<int, int> dicGearLv = new Dictionary<int, int>(7) { { 201, 0 }, { 211, 0 }, { 212, 0 }, { 213, 0 }, { 221, 0 }, { 222, 0 }, { 223, 0 } };
    /// <summary>
    /// Each pair holds the raw value passed to SetGearEquip and its level-scaled "Last" value.
    /// CalcCharStat reads only the Last values, so both fields must be updated together.
    /// </summary>
    long gearWeaponAtkBase = 0, gearWeaponAtkBaseLast = 0;
    long gearCapeHpBase = 0, gearCapeHpBaseLast = 0;
    long gearHatHpBase = 0, gearHatHpBaseLast = 0;
    long gearShoesAtkBase = 0, gearShoesAtkBaseLast = 0;
    long gearEarAtkBase = 0, gearEarAtkBaseLast = 0;
    long gearEarHpBase = 0, gearEarHpBaseLast = 0;
    long gearNeckAtkBase = 0, gearNeckAtkBaseLast = 0;
    long gearNeckHpBase = 0, gearNeckHpBaseLast = 0;
    long gearRingAtkBase = 0, gearRingAtkBaseLast = 0;
    long gearRingHpBase = 0, gearRingHpBaseLast = 0;

    /// <summary>
    /// Twenty-one extra-line slots, three for each of the seven gear keys, with matching values in
    /// gearExtraValues. gearExtraEfcs holds the running sum for each effect type and stays null
    /// until InitExtra runs.
    /// </summary>
    IVDataFormat.eEffectType[] gearExtraTypes = new IVDataFormat.eEffectType[21];
    long[] gearExtraValues = new long[21];
    Dictionary<IVDataFormat.eEffectType, long> gearExtraEfcs;

    /// <summary>
    /// Treasure inputs. SetGearTreasure replaces them.
    /// </summary>
    long TreasureAtkBase = 0;
    long TreasureHpBase = 0;
    long TreasureStageGold = 0;
    long TreasureStageExp = 0;
    long TreasureStageChest = 0;
    long TreasureStagePetBox = 0;
    long TreasureMov = 0;
    long TreasureSpd = 0;
    long TreasurePierce = 0;
    long TreasureCrtDam = 0;
    long TreasureSkillDmg = 0;
    long TreasureSkillCool = 0;
    long TreasureHealSec = 0;

    /// <summary>
    /// Rare-treasure inputs. SetGearTreasureRare replaces them. Unlike the plain treasure fields,
    /// they include AtkBuff and HpBuff.
    /// </summary>
    long TreasureRareAtkBase = 0;
    long TreasureRareHpBase = 0;
    long TreasureRareAtkBuff = 0;
    long TreasureRareHpBuff = 0;
    long TreasureRareStageGold = 0;
    long TreasureRareStageExp = 0;
    long TreasureRareStageChest = 0;
    long TreasureRareStagePetBox = 0;
    long TreasureRareMov = 0;
    long TreasureRareSpd = 0;
    long TreasureRarePierce = 0;
    long TreasureRareCrtDam = 0;
    long TreasureRareSkillDmg = 0;
    long TreasureRareSkillCool = 0;
    long TreasureRareHealSec = 0;

    /// <summary>
    /// Skill-level factor on the 1000000 scale. It multiplies the summed skill damage after the
    /// sum, rather than being added into it.
    /// </summary>
    int activeLvDamage;

    /// <summary>
    /// The key set is fixed here. ChangePassiveStat ignores types outside it, and CalcCharStat
    /// reads these keys with the indexer, so removing a key would make that lookup throw.
    /// </summary>
    Dictionary<IVDataFormat.eEffectType, long> dicPassiveValues = new Dictionary<IVDataFormat.eEffectType, long>(15)
	{
		{IVDataFormat.eEffectType.AtkBase, 0},
		{IVDataFormat.eEffectType.HpBase, 0},
		{IVDataFormat.eEffectType.Mov, 0},
		{IVDataFormat.eEffectType.Spd, 0},
		{IVDataFormat.eEffectType.Pierce, 0},
		{IVDataFormat.eEffectType.CrtDam, 0},
		{IVDataFormat.eEffectType.GoldDropRate, 0},
		{IVDataFormat.eEffectType.ExpDropRate, 0},
		{IVDataFormat.eEffectType.ChestDropRate, 0},
		{IVDataFormat.eEffectType.PetBoxDropRate, 0},
        {IVDataFormat.eEffectType.SkillDamage,0},
        {IVDataFormat.eEffectType.SkillCool,0},
        {IVDataFormat.eEffectType.HealPerSec,0},
        {IVDataFormat.eEffectType.EnemyAtk,0},
        {IVDataFormat.eEffectType.EnemyHp,0},
	};

    /// <summary>
    /// Pet level share on the 1000000 scale. It is applied to the summed base values of the three
    /// pet slots.
    /// </summary>
    int petLv = 0;
    /// <summary>
    /// One entry for each of the three pet slots. SetPetEquip clears and refills a slot's entry.
    /// </summary>
    long[] petAtkBases = new long[3];
    long[] petHpBases = new long[3];
    long[] petPierces = new long[3];
    /// <summary>
    /// Twelve pet extra-line slots, four for each pet slot (index slotindex * 4 + islot), with
    /// values in petExtraValues.
    /// </summary>
    IVDataFormat.eEffectType[] petExtraTypes = new IVDataFormat.eEffectType[12];
    long[] petExtraValues = new long[12];

    /// <summary>
    /// Level-scaled pet sums that CalcCharStat reads. CalcPetEquip refreshes them.
    /// </summary>
    long petAtkBaseLast = 0;
    long petHpBaseLast = 0;
    long petPierceLast = 0;
    /// <summary>
    /// Running sum of pet extra lines for each effect type. InitExtra creates it, and SetPetExtra
    /// keeps it in step with the slot arrays.
    /// </summary>
    Dictionary<IVDataFormat.eEffectType, long> petExtraEfcs;

    /// <summary>
    /// Costume totals. AddCostumeEfc adds into them and ignores types that are not listed here.
    /// This set has no Pierce key.
    /// </summary>
    Dictionary<IVDataFormat.eEffectType, long> dicCosValues = new Dictionary<IVDataFormat.eEffectType, long>(18)
	{
		{IVDataFormat.eEffectType.AtkBase, 0},
		{IVDataFormat.eEffectType.HpBase, 0},
		{IVDataFormat.eEffectType.Mov, 0},
		{IVDataFormat.eEffectType.Spd, 0},
		{IVDataFormat.eEffectType.CrtDam, 0},
		{IVDataFormat.eEffectType.GoldDropRate, 0},
		{IVDataFormat.eEffectType.ExpDropRate, 0},
		{IVDataFormat.eEffectType.ChestDropRate, 0},
		{IVDataFormat.eEffectType.PetBoxDropRate, 0},
		{IVDataFormat.eEffectType.DgGoldBonus, 0},
		{IVDataFormat.eEffectType.DgReinStoneBonus, 0},
		{IVDataFormat.eEffectType.DgPetBonus, 0},
        {IVDataFormat.eEffectType.DgAwakneStoneBonus, 0},
        {IVDataFormat.eEffectType.SkillDamage,0},
        {IVDataFormat.eEffectType.SkillCool,0},
        {IVDataFormat.eEffectType.HealPerSec,0},
        {IVDataFormat.eEffectType.EnemyAtk,0},
        {IVDataFormat.eEffectType.EnemyHp,0},
	};

    /// <summary>
    /// Title totals, handled like the costume ones but with a Pierce key. AddTitleEfc adds into
    /// them.
    /// </summary>
    Dictionary<IVDataFormat.eEffectType, long> dicTitleValues = new Dictionary<IVDataFormat.eEffectType, long>(18)
	{
		{IVDataFormat.eEffectType.AtkBase, 0},
		{IVDataFormat.eEffectType.HpBase, 0},
		{IVDataFormat.eEffectType.Mov, 0},
		{IVDataFormat.eEffectType.Spd, 0},
		{IVDataFormat.eEffectType.Pierce, 0},
		{IVDataFormat.eEffectType.CrtDam, 0},
		{IVDataFormat.eEffectType.GoldDropRate, 0},
		{IVDataFormat.eEffectType.ExpDropRate, 0},
		{IVDataFormat.eEffectType.ChestDropRate, 0},
		{IVDataFormat.eEffectType.PetBoxDropRate, 0},
		{IVDataFormat.eEffectType.DgGoldBonus, 0},
		{IVDataFormat.eEffectType.DgReinStoneBonus, 0},
		{IVDataFormat.eEffectType.DgPetBonus, 0},
        {IVDataFormat.eEffectType.DgAwakneStoneBonus, 0},
        {IVDataFormat.eEffectType.SkillDamage,0},
        {IVDataFormat.eEffectType.SkillCool,0},
        {IVDataFormat.eEffectType.HealPerSec,0},
        {IVDataFormat.eEffectType.EnemyAtk,0},
        {IVDataFormat.eEffectType.EnemyHp,0},
	};

    /// <summary>
    /// PvP tier factors on the 1000000 scale. SetPvpTier replaces all four together.
    /// </summary>
    long PvpAtkAble = 0;
    long PvpHpAble = 0;
    long PvpAtkWill = 0;
    long PvpHpWill = 0;

    /// <summary>
    /// Ad buffs. OnAdBuff sets them and OffAdBuff zeroes them. adBuffAttack affects only
    /// totalAtkAd.
    /// </summary>
    long adBuffAttack = 0;
    long adBuffStageGold = 0;
    long adBuffStageExp = 0;

    /// <summary>
    /// Hot-time values. OnHotTime loads them from event data and OffHotTime zeroes them.
    /// </summary>
    long hotTimeGold = 0;
    long hotTimeExp = 0;
    long hotTimeChest = 0;

    ////////////////////////
    /// 가디언
    ///////////////////////

    #region var

    long guardianAtkBase = 0;
    long guardianHpBase = 0;
    long guardianAtkBuff = 0;
    long guardianAtkBuffDg = 0;
    long guardianHpBuff = 0;
    long guardianStageGold = 0;
    long guardianStageExp = 0;
    long guardianStageChest = 0;
    long guardianStagePetBox = 0;
    long guardianMov = 0;
    long guardianSpd = 0;
    long guardianPierce = 0;
    long guardianCrtDam = 0;
    long guardianSkillDmg = 0;
    long guardianSkillCool = 0;
    long guardianHealSec = 0;

    /// <summary>
    /// Guardian awakening inputs. SetGuardianAwakenStat rebuilds them from the playing guardians'
    /// extra lines, and GuardianAwakenReset clears them. Guardian growth values sit in the block
    /// above and are added to by ChangeGuardianGrowStat.
    /// </summary>
    long guardianAwakenAtkBase = 0;
    long guardianAwakenHpBase = 0;
    long guardianAwakenAtkBuff = 0;
    long guardianAwakenAtkBuffDg = 0;
    long guardianAwakenHpBuff = 0;
    long guardianAwakenStageGold = 0;
    long guardianAwakenStageExp = 0;
    long guardianAwakenStageChest = 0;
    long guardianAwakenStagePetBox = 0;
    long guardianAwakenMov = 0;
    long guardianAwakenSpd = 0;
    long guardianAwakenPierce = 0;
    long guardianAwakenCrtDam = 0;
    long guardianAwakenSkillDmg = 0;
    long guardianAwakenSkillCool = 0;
    long guardianAwakenHealSec = 0;
    #endregion

    ////////////////////////
    /// 유물
    ///////////////////////
    #region var

    long RelicAtkBase = 0;
    long RelicHpBase = 0;
    long RelicAtkBuff = 0;
    long RelicAtkBuffDg = 0;
    long RelicHpBuff = 0;
    long RelicStageGold = 0;
    long RelicStageExp = 0;
    long RelicStageChest = 0;
    long RelicStagePetBox = 0;
    long RelicMov = 0;
    long RelicSpd = 0;
    long RelicPierce = 0;
    long RelicCrtDam = 0;
    long RelicSkillDmg = 0;
    long RelicSkillCool = 0;
    long RelicHealSec = 0;
    /// <summary>
    /// Relic dungeon-gold share. It is fed by the DgGoldBonus case of ChangeRelicStat and read only
    /// for CharDgGoldBonus.
    /// </summary>
    long RelicDgGoldBase = 0;

    long RelicAwakenAtkBase = 0;
    long RelicAwakenHpBase = 0;
    long RelicAwakenAtkBuff = 0;
    long RelicAwakenAtkBuffDg = 0;
    long RelicAwakenHpBuff = 0;
    long RelicAwakenStageGold = 0;
    long RelicAwakenStageExp = 0;
    long RelicAwakenStageChest = 0;
    long RelicAwakenStagePetBox = 0;
    long RelicAwakenMov = 0;
    long RelicAwakenSpd = 0;
    long RelicAwakenPierce = 0;
    long RelicAwakenCrtDam = 0;
    long RelicAwakenSkillDmg = 0;
    long RelicAwakenSkillCool = 0;
    long RelicAwakenHealSec = 0;
    #endregion

    /// <summary>
    /// Creates the shared instance only while it is null, so later calls keep the existing state.
    /// It does not call InitExtra.
    /// </summary>
    public static void Init()
	{
		// The null check is what makes a second Init harmless.
		if(Instance == null)
			Instance = new BuffMgr();
	}

	/// <summary>
	/// Builds the gear and pet extra-effect dictionaries, with each key from the first entry of the
	/// extra-ability id table set to zero. Because of the null guard, repeated calls keep the sums
	/// already built up.
	/// </summary>
	public void InitExtra()
	{
        if (gearExtraEfcs == null)
		{
			// Only index 0 of the returned table is read. Its key set decides which effect types
			// gear extras may carry.
			var dicExtraAbilityIds = DataHandler.GetExtraAbilityIds();
			gearExtraEfcs = new Dictionary<IVDataFormat.eEffectType, long>(dicExtraAbilityIds[0].Count);
			petExtraEfcs = new Dictionary<IVDataFormat.eEffectType, long>(dicExtraAbilityIds[0].Count);
			foreach(var pair in dicExtraAbilityIds[0])
			{
				gearExtraEfcs.Add(pair.Key, 0);
				petExtraEfcs.Add(pair.Key, 0);
			}

			// SetPetExtra uses the indexer with +=, which throws for a missing key. These adds
			// make sure the pet dictionary can take these types even when the table does not list
			// them.
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.GoldDropRate) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.GoldDropRate, 0);
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.ExpDropRate) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.ExpDropRate, 0);
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.ChestDropRate) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.ChestDropRate, 0);
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.PetBoxDropRate) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.PetBoxDropRate, 0);
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.AtkBuff) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.AtkBuff, 0);
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.HpBuff) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.HpBuff, 0);
			if (petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.EnemyAtk) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.EnemyAtk, 0);
			if(petExtraEfcs.ContainsKey(IVDataFormat.eEffectType.EnemyHp) == false) petExtraEfcs.Add(IVDataFormat.eEffectType.EnemyHp, 0);
		}
	}

    /// <summary>
    /// Builds a separate manager from befmgr's enhance, level-point, awaken, gear, treasure, pet,
    /// passive, costume, title, PvP, ad and hot-time state. It then recomputes the copy's totals
    /// and battle power. befmgr must already have run InitExtra, because its extra dictionaries are
    /// enumerated below.
    /// </summary>
    public static BuffMgr CopyBuffMgr(BuffMgr befmgr)
    {
        BuffMgr copyMgr = new BuffMgr();
        copyMgr.InitExtra();

        copyMgr.enhanceAtkBase = befmgr.enhanceAtkBase;
        copyMgr.enhanceHpBase = befmgr.enhanceHpBase;
        copyMgr.enhanceMov = befmgr.enhanceMov;
        copyMgr.enhanceSpd = befmgr.enhanceSpd;
        copyMgr.enhancePierce = befmgr.enhancePierce;
        copyMgr.enhanceCrtDam = befmgr.enhanceCrtDam;
        copyMgr.enhanceCrtRate = befmgr.enhanceCrtRate;

        copyMgr.lvPointAtkBase = befmgr.lvPointAtkBase;
        copyMgr.lvPointHpBase = befmgr.lvPointHpBase;
        copyMgr.lvPointCrtDam = befmgr.lvPointCrtDam;
        copyMgr.lvPointMov = befmgr.lvPointMov;
        copyMgr.lvPointSpd = befmgr.lvPointSpd;
        copyMgr.lvPointPierce = befmgr.lvPointPierce;
        copyMgr.lvPointStageGold = befmgr.lvPointStageGold;
        copyMgr.lvPointStageExp = befmgr.lvPointStageExp;
        copyMgr.lvPointStageChest = befmgr.lvPointStageChest;
        copyMgr.lvPointStagePetBox = befmgr.lvPointStagePetBox;

        copyMgr.awakenAtkBase = befmgr.awakenAtkBase;
        copyMgr.awakenHpBase = befmgr.awakenHpBase;
        copyMgr.awakenAtkBuff = befmgr.awakenAtkBuff;
        copyMgr.awakenAtkBuffDg = befmgr.awakenAtkBuffDg;
        copyMgr.awakenHpBuff = befmgr.awakenHpBuff;
        copyMgr.awakenStageGold = befmgr.awakenStageGold;
        copyMgr.awakenStageExp = befmgr.awakenStageExp;
        copyMgr.awakenStageChest = befmgr.awakenStageChest;
        copyMgr.awakenStagePetBox = befmgr.awakenStagePetBox;
        copyMgr.awakenMov = befmgr.awakenMov;
        copyMgr.awakenSpd = befmgr.awakenSpd;
        copyMgr.awakenPierce = befmgr.awakenPierce;
        copyMgr.awakenCrtDam = befmgr.awakenCrtDam;
        copyMgr.awakenSkillDmg = befmgr.awakenSkillDmg;
        copyMgr.awakenSkillCool = befmgr.awakenSkillCool;
        copyMgr.awakenHealSec = befmgr.awakenHealSec;

        int iArrCount;

        // New dictionaries and arrays are created instead of sharing references. This way, later
        // changes to the copy leave befmgr unchanged, and the reverse also holds.
        copyMgr.dicGearLv = new Dictionary<int, int>(befmgr.dicGearLv.Count);
        foreach (var pair in befmgr.dicGearLv) copyMgr.dicGearLv.Add(pair.Key, pair.Value);

        copyMgr.gearWeaponAtkBase = befmgr.gearWeaponAtkBase;
        copyMgr.gearWeaponAtkBaseLast = befmgr.gearWeaponAtkBaseLast;
        copyMgr.gearCapeHpBase = befmgr.gearCapeHpBase;
        copyMgr.gearCapeHpBaseLast = befmgr.gearCapeHpBaseLast;
        copyMgr.gearHatHpBase = befmgr.gearHatHpBase;
        copyMgr.gearHatHpBaseLast = befmgr.gearHatHpBaseLast;
        copyMgr.gearShoesAtkBase = befmgr.gearShoesAtkBase;
        copyMgr.gearShoesAtkBaseLast = befmgr.gearShoesAtkBaseLast;

        copyMgr.gearEarAtkBase = befmgr.gearEarAtkBase;
        copyMgr.gearEarAtkBaseLast = befmgr.gearEarAtkBaseLast;
        copyMgr.gearEarHpBase = befmgr.gearEarHpBase;
        copyMgr.gearEarHpBaseLast = befmgr.gearEarHpBaseLast;
        copyMgr.gearNeckAtkBase = befmgr.gearNeckAtkBase;
        copyMgr.gearNeckAtkBaseLast = befmgr.gearNeckAtkBaseLast;
        copyMgr.gearNeckHpBase = befmgr.gearNeckHpBase;
        copyMgr.gearNeckHpBaseLast = befmgr.gearNeckHpBaseLast;
        copyMgr.gearRingAtkBase = befmgr.gearRingAtkBase;
        copyMgr.gearRingAtkBaseLast = befmgr.gearRingAtkBaseLast;
        copyMgr.gearRingHpBase = befmgr.gearRingHpBase;
        copyMgr.gearRingHpBaseLast = befmgr.gearRingHpBaseLast;

        // The array length is taken from the source, so the copy keeps whatever slot count befmgr
        // has.
        iArrCount = befmgr.gearExtraTypes.Length;
        copyMgr.gearExtraTypes = new IVDataFormat.eEffectType[iArrCount];
        copyMgr.gearExtraValues = new long[iArrCount];
        for (int idx = 0; idx < iArrCount; ++idx)
        {
            copyMgr.gearExtraTypes[idx] = befmgr.gearExtraTypes[idx];
            copyMgr.gearExtraValues[idx] = befmgr.gearExtraValues[idx];
        }
        copyMgr.gearExtraEfcs = new Dictionary<IVDataFormat.eEffectType, long>(befmgr.gearExtraEfcs.Count);
        foreach (var pair in befmgr.gearExtraEfcs) copyMgr.gearExtraEfcs.Add(pair.Key, pair.Value);

        copyMgr.TreasureAtkBase = befmgr.TreasureAtkBase;
        copyMgr.TreasureHpBase = befmgr.TreasureHpBase;
        copyMgr.TreasureStageGold = befmgr.TreasureStageGold;
        copyMgr.TreasureStageExp = befmgr.TreasureStageExp;
        copyMgr.TreasureStageChest = befmgr.TreasureStageChest;
        copyMgr.TreasureStagePetBox = befmgr.TreasureStagePetBox;
        copyMgr.TreasureMov = befmgr.TreasureMov;
        copyMgr.TreasureSpd = befmgr.TreasureSpd;
        copyMgr.TreasurePierce = befmgr.TreasurePierce;
        copyMgr.TreasureCrtDam = befmgr.TreasureCrtDam;
        copyMgr.TreasureSkillDmg = befmgr.TreasureSkillDmg;
        copyMgr.TreasureSkillCool = befmgr.TreasureSkillCool;
        copyMgr.TreasureHealSec = befmgr.TreasureHealSec;

        copyMgr.TreasureRareAtkBase = befmgr.TreasureRareAtkBase;
        copyMgr.TreasureRareHpBase = befmgr.TreasureRareHpBase;
        copyMgr.TreasureRareAtkBuff = befmgr.TreasureRareAtkBuff;
        copyMgr.TreasureRareHpBuff = befmgr.TreasureRareHpBuff;
        copyMgr.TreasureRareStageGold = befmgr.TreasureRareStageGold;
        copyMgr.TreasureRareStageExp = befmgr.TreasureRareStageExp;
        copyMgr.TreasureRareStageChest = befmgr.TreasureRareStageChest;
        copyMgr.TreasureRareStagePetBox = befmgr.TreasureRareStagePetBox;
        copyMgr.TreasureRareMov = befmgr.TreasureRareMov;
        copyMgr.TreasureRareSpd = befmgr.TreasureRareSpd;
        copyMgr.TreasureRarePierce = befmgr.TreasureRarePierce;
        copyMgr.TreasureRareCrtDam = befmgr.TreasureRareCrtDam;
        copyMgr.TreasureRareSkillDmg = befmgr.TreasureRareSkillDmg;
        copyMgr.TreasureRareSkillCool = befmgr.TreasureRareSkillCool;
        copyMgr.TreasureRareHealSec = befmgr.TreasureRareHealSec;
        copyMgr.activeLvDamage = befmgr.activeLvDamage;

        copyMgr.dicPassiveValues = new Dictionary<IVDataFormat.eEffectType, long>(befmgr.dicPassiveValues.Count);
        foreach (var pair in befmgr.dicPassiveValues) copyMgr.dicPassiveValues.Add(pair.Key, pair.Value);

        copyMgr.petLv = befmgr.petLv;
        copyMgr.petAtkBaseLast = befmgr.petAtkBaseLast;
        copyMgr.petHpBaseLast = befmgr.petHpBaseLast;
        copyMgr.petPierceLast = befmgr.petPierceLast;

        // The pet slot arrays share one length, taken from petAtkBases.
        iArrCount = befmgr.petAtkBases.Length;
        copyMgr.petAtkBases = new long[iArrCount];
        copyMgr.petHpBases = new long[iArrCount];
        copyMgr.petPierces = new long[iArrCount];
        for (int idx = 0; idx < iArrCount; ++idx)
        {
            copyMgr.petAtkBases[idx] = befmgr.petAtkBases[idx];
            copyMgr.petHpBases[idx] = befmgr.petHpBases[idx];
            copyMgr.petPierces[idx] = befmgr.petPierces[idx];
        }

        iArrCount = befmgr.petExtraTypes.Length;
        copyMgr.petExtraTypes = new IVDataFormat.eEffectType[iArrCount];
        copyMgr.petExtraValues = new long[iArrCount];
        for (int idx = 0; idx < iArrCount; ++idx)
        {
            copyMgr.petExtraTypes[idx] = befmgr.petExtraTypes[idx];
            copyMgr.petExtraValues[idx] = befmgr.petExtraValues[idx];
        }
        copyMgr.petExtraEfcs = new Dictionary<IVDataFormat.eEffectType, long>(befmgr.petExtraEfcs.Count);
        foreach (var pair in befmgr.petExtraEfcs) copyMgr.petExtraEfcs.Add(pair.Key, pair.Value);

        copyMgr.dicCosValues = new Dictionary<IVDataFormat.eEffectType, long>(befmgr.dicCosValues.Count);
        foreach (var pair in befmgr.dicCosValues) copyMgr.dicCosValues.Add(pair.Key, pair.Value);

        copyMgr.dicTitleValues = new Dictionary<IVDataFormat.eEffectType, long>(befmgr.dicTitleValues.Count);
        foreach (var pair in befmgr.dicTitleValues) copyMgr.dicTitleValues.Add(pair.Key, pair.Value);

        copyMgr.PvpAtkAble = befmgr.PvpAtkAble;
        copyMgr.PvpHpAble = befmgr.PvpHpAble;
        copyMgr.PvpAtkWill = befmgr.PvpAtkWill;
        copyMgr.PvpHpWill = befmgr.PvpHpWill;

        copyMgr.adBuffAttack = befmgr.adBuffAttack;
        copyMgr.adBuffStageGold = befmgr.adBuffStageGold;
        copyMgr.adBuffStageExp = befmgr.adBuffStageExp;

        copyMgr.hotTimeGold = befmgr.hotTimeGold;
        copyMgr.hotTimeExp = befmgr.hotTimeExp;
        copyMgr.hotTimeChest = befmgr.hotTimeChest;

        // Totals are not copied. They are rebuilt from the copied inputs, and battle power comes
        // after them because it reads totalAtk and totalHp.
        copyMgr.CalcAllStat();
        copyMgr.CalcBattlePower();

        return copyMgr;
    }

	///////////////////////////
	/// Char
	///////////////////////////

	public void ChangeCharStat(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		// Types that match no case return without a recalc. The Mov, Spd, SkillDamage, SkillCool
		// and HealPerSec cases store nothing but still fall through to the recalc below.
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			enhanceAtkBase = ivalue;	break;
			case IVDataFormat.eEffectType.HpBase:			enhanceHpBase = ivalue;		break;
			case IVDataFormat.eEffectType.CrtDam:			enhanceCrtDam = ivalue;		break;
			// Crit rate is stored as 1000000 + ivalue and only ever goes up. For example, ivalue
			// 50000 stores 1050000 when the current value is lower. An equal or smaller value
			// returns early and skips the recalc even when brecalc is true.
			case IVDataFormat.eEffectType.CrtRate:			if((1000000 + ivalue) <= enhanceCrtRate) return; enhanceCrtRate = 1000000 + ivalue; break;
			case IVDataFormat.eEffectType.Pierce:			enhancePierce = ivalue;		break;
			case IVDataFormat.eEffectType.Mov:
			case IVDataFormat.eEffectType.Spd:
			case IVDataFormat.eEffectType.SkillDamage:
			case IVDataFormat.eEffectType.SkillCool:
			case IVDataFormat.eEffectType.HealPerSec:		break;
			default:										return;
		}

		// Recalculates only the totals for this type. With brecalc false, the caller has to run
		// CalcAllStat later.
		if(brecalc)	CalcCharStat(type);
	}

	public void ChangeCharLvPoint(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		// The Pierce case stores nothing but still recalculates. Types not listed return without
		// touching state.
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			lvPointAtkBase = ivalue;		break;
			case IVDataFormat.eEffectType.HpBase:			lvPointHpBase = ivalue;			break;
			case IVDataFormat.eEffectType.CrtDam:			lvPointCrtDam = ivalue;			break;
			case IVDataFormat.eEffectType.Mov:				lvPointMov = ivalue;			break;
			case IVDataFormat.eEffectType.Spd:				lvPointSpd = ivalue;			break;
			case IVDataFormat.eEffectType.GoldDropRate:		lvPointStageGold = ivalue;		break;
			case IVDataFormat.eEffectType.ExpDropRate:		lvPointStageExp = ivalue;		break;
			case IVDataFormat.eEffectType.ChestDropRate:	lvPointStageChest = ivalue;		break;
			case IVDataFormat.eEffectType.PetBoxDropRate:	lvPointStagePetBox = ivalue;	break;
			case IVDataFormat.eEffectType.Pierce:			break;
			default:										return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Clears the awakening inputs without any recalc, so the totals keep the old contributions
	/// until the next CalcCharStat or CalcAllStat. awakenAtkBuffDg is not cleared here.
	/// </summary>
	public void AwakenReset()
	{
		awakenAtkBase	= 0;
		awakenHpBase	= 0;
		awakenAtkBuff	= 0;
		awakenHpBuff	= 0;
		awakenCrtDam	= 0;
		awakenMov		= 0;
		awakenSpd		= 0;
		awakenSkillDmg	= 0;
		awakenSkillCool	= 0;
		awakenHealSec	= 0;
        awakenStageGold = 0;
        awakenStageExp = 0;
        awakenPierce = 0;

        awakenStageChest = 0;
        awakenStagePetBox = 0;
	}

	/// <summary>
	/// Adds rather than replaces, so applying the same line twice counts it twice. Callers that
	/// rebuild awakening should call AwakenReset first.
	/// </summary>
	public void ChangeAwakenStat(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			awakenAtkBase   += ivalue;	break;
			case IVDataFormat.eEffectType.HpBase:			awakenHpBase    += ivalue;	break;
			case IVDataFormat.eEffectType.AtkBuff:			awakenAtkBuff   += ivalue;	break;
			case IVDataFormat.eEffectType.HpBuff:			awakenHpBuff    += ivalue;	break;
			case IVDataFormat.eEffectType.CrtDam:			awakenCrtDam    += ivalue;	break;
			case IVDataFormat.eEffectType.Mov:				awakenMov       += ivalue;	break;
			case IVDataFormat.eEffectType.Spd:				awakenSpd       += ivalue;	break;
			case IVDataFormat.eEffectType.Pierce:			awakenPierce    += ivalue;	break;
			case IVDataFormat.eEffectType.SkillDamage:		awakenSkillDmg  += ivalue;	break;
			case IVDataFormat.eEffectType.SkillCool:		awakenSkillCool += ivalue;	break;
			case IVDataFormat.eEffectType.HealPerSec:		awakenHealSec   += ivalue;	break;
			case IVDataFormat.eEffectType.GoldDropRate:		awakenStageGold += ivalue;  break;
			case IVDataFormat.eEffectType.ExpDropRate:		awakenStageExp  += ivalue;	break;
			case IVDataFormat.eEffectType.ChestDropRate:	awakenStageChest+= ivalue;	break;
			case IVDataFormat.eEffectType.PetBoxDropRate:	awakenStagePetBox += ivalue;break;
        default:
				return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Replaces the dungeon awakening factor with the awakenInc value for this id. It always
	/// rebuilds attack, since AtkBuff falls into the attack case.
	/// </summary>
	public void ChangeAwakenDungeonStat(int id)
	{
		awakenAtkBuffDg = DataHandler.GetAwakenEffect(id).awakenInc;
		CalcCharStat(IVDataFormat.eEffectType.AtkBuff);
	}

	/// <summary>
	/// The indexer adds any unknown key. CalcGearEquip ignores such keys, so they change no stat.
	/// </summary>
	public void SetGearLv(int itype, int ivalue, bool brecalc)
	{
		dicGearLv[itype] = ivalue;
		if(brecalc)	CalcGearEquip(itype);
	}

	/// <summary>
	/// Stores the raw value and its level-scaled Last value for one gear key. Keys 201 to 213
	/// ignore type when choosing the field, while keys 221 to 223 accept only AtkBase or HpBase and
	/// return for other types. The recalc uses the passed type, not the gear key.
	/// </summary>
	public void SetGearEquip(int itype, IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(itype)
		{
			case 201:	gearWeaponAtkBase = ivalue;
						// Example: ivalue 8000 with level 100000 gives 8000 * 1100000 / 1000000 =
						// 8800. The division truncates toward zero.
						gearWeaponAtkBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000;
						break;
			case 211:	gearCapeHpBase = ivalue;
						gearCapeHpBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000;
						break;
			case 212:	gearHatHpBase = ivalue;
						gearHatHpBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000;
						break;
			case 213:	gearShoesAtkBase = ivalue;
						gearShoesAtkBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000;
						break;
			case 221:	switch(type) 
						{ 
							case IVDataFormat.eEffectType.AtkBase:	gearEarAtkBase = ivalue; gearEarAtkBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000; break;
							case IVDataFormat.eEffectType.HpBase:	gearEarHpBase = ivalue; gearEarHpBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000; break;
							default:	return;
						}
						break;
			case 222:	switch(type) 
						{ 
							case IVDataFormat.eEffectType.AtkBase:	gearNeckAtkBase = ivalue; gearNeckAtkBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000; break;
							case IVDataFormat.eEffectType.HpBase:	gearNeckHpBase = ivalue; gearNeckHpBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000; break;
							default:	return;
						}
						break;
			case 223:	switch(type) 
						{ 
							case IVDataFormat.eEffectType.AtkBase:	gearRingAtkBase = ivalue; gearRingAtkBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000; break;
							case IVDataFormat.eEffectType.HpBase:	gearRingHpBase = ivalue; gearRingHpBaseLast = ivalue * (1000000 + dicGearLv[itype]) / 1000000; break;
							default:	return;
						}
						break;
			default:	return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Rescales the stored raw values by the current gear level and then rebuilds the affected
	/// totals. Keys 221 to 223 have both an attack and an HP value, so both totals are rebuilt.
	/// </summary>
	void CalcGearEquip(int itype)
	{
		switch(itype)
		{
			case 201:	gearWeaponAtkBaseLast = gearWeaponAtkBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.AtkBase);
						break;
			case 211:	gearCapeHpBaseLast = gearCapeHpBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.HpBase);
						break;
			case 212:	gearHatHpBaseLast = gearHatHpBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.HpBase);
						break;
			case 213:	gearShoesAtkBaseLast = gearShoesAtkBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.AtkBase);
						break;
			case 221:	gearEarAtkBaseLast = gearEarAtkBase * (1000000 + dicGearLv[itype]) / 1000000;
						gearEarHpBaseLast = gearEarHpBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.AtkBase);
						CalcCharStat(IVDataFormat.eEffectType.HpBase);
						break;
			case 222:	gearNeckAtkBaseLast = gearNeckAtkBase * (1000000 + dicGearLv[itype]) / 1000000;
						gearNeckHpBaseLast = gearNeckHpBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.AtkBase);
						CalcCharStat(IVDataFormat.eEffectType.HpBase);
						break;
			case 223:	gearRingAtkBaseLast = gearRingAtkBase * (1000000 + dicGearLv[itype]) / 1000000;
						gearRingHpBaseLast = gearRingHpBase * (1000000 + dicGearLv[itype]) / 1000000;
						CalcCharStat(IVDataFormat.eEffectType.AtkBase);
						CalcCharStat(IVDataFormat.eEffectType.HpBase);
						break;
		}
	}

	/// <summary>
	/// Replaces one gear extra line while keeping gearExtraEfcs equal to the sum of all slots. The
	/// slot index is a per-gear offset plus islot; for example, key 212 with islot 1 maps to 6 + 1
	/// = 7.
	/// </summary>
	public void SetGearExtra(int itype, int islot, IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		int aidx = -1;
		switch (itype)
		{
			case 201: aidx = 0 + islot; break;
			case 211: aidx = 3 + islot; break;
			case 212: aidx = 6 + islot; break;
			case 213: aidx = 9 + islot; break;
			case 221: aidx = 12 + islot; break;
			case 222: aidx = 15 + islot; break;
			case 223: aidx = 18 + islot; break;
			default: return;
		}

		// Only the overall range 0 to 20 is checked, so an islot above 2 lands in the next gear
		// key's slots.
		if (aidx < 0 || aidx >= gearExtraValues.Length) return;

		// The old contribution is subtracted before it is overwritten, so the running sum stays
		// correct when a line changes type.
		if (gearExtraTypes[aidx] != IVDataFormat.eEffectType.None)
			gearExtraEfcs[gearExtraTypes[aidx]] -= gearExtraValues[aidx];

		gearExtraTypes[aidx] = type;
		gearExtraValues[aidx] = ivalue;

		// A non-None type that is not a key in gearExtraEfcs makes this indexer throw
		// KeyNotFoundException.
		if (gearExtraTypes[aidx] != IVDataFormat.eEffectType.None)
			gearExtraEfcs[gearExtraTypes[aidx]] += gearExtraValues[aidx];

		// Extra lines can affect any stat, so every total is rebuilt rather than one type.
		if (brecalc) CalcAllStat();
	}

	/// <summary>
	/// Returns 0 for types that are not keys. It still needs InitExtra to have created the
	/// dictionary.
	/// </summary>
	long GetGearExtra(IVDataFormat.eEffectType type)
	{
		if(gearExtraEfcs.ContainsKey(type))
			return gearExtraEfcs[type];
		else
			return 0;
	}

	/// <summary>
	/// Replaces one treasure input. Types outside the listed cases return without a recalc.
	/// </summary>
	public void SetGearTreasure(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			TreasureAtkBase = ivalue;		break;
			case IVDataFormat.eEffectType.HpBase:			TreasureHpBase = ivalue;		break;
			case IVDataFormat.eEffectType.CrtDam:			TreasureCrtDam = ivalue;		break;
			case IVDataFormat.eEffectType.Mov:				TreasureMov = ivalue;			break;
			case IVDataFormat.eEffectType.Spd:				TreasureSpd = ivalue;			break;
			case IVDataFormat.eEffectType.Pierce:			TreasurePierce = ivalue;		break;
			case IVDataFormat.eEffectType.SkillDamage:		TreasureSkillDmg = ivalue;		break;
			case IVDataFormat.eEffectType.SkillCool:		TreasureSkillCool = ivalue;		break;
			case IVDataFormat.eEffectType.HealPerSec:		TreasureHealSec = ivalue;		break;
			case IVDataFormat.eEffectType.GoldDropRate:		TreasureStageGold = ivalue;		break;
			case IVDataFormat.eEffectType.ExpDropRate:		TreasureStageExp = ivalue;		break;
			case IVDataFormat.eEffectType.ChestDropRate:	TreasureStageChest = ivalue;	break;
			case IVDataFormat.eEffectType.PetBoxDropRate:	TreasureStagePetBox = ivalue;	break;
			default:	return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Same as SetGearTreasure, but it also accepts AtkBuff and HpBuff.
	/// </summary>
	public void SetGearTreasureRare(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			TreasureRareAtkBase = ivalue;		break;
			case IVDataFormat.eEffectType.HpBase:			TreasureRareHpBase = ivalue;		break;
			case IVDataFormat.eEffectType.AtkBuff:			TreasureRareAtkBuff = ivalue;		break;
			case IVDataFormat.eEffectType.HpBuff:			TreasureRareHpBuff = ivalue;		break;
			case IVDataFormat.eEffectType.CrtDam:			TreasureRareCrtDam = ivalue;		break;
			case IVDataFormat.eEffectType.Mov:				TreasureRareMov = ivalue;			break;
			case IVDataFormat.eEffectType.Spd:				TreasureRareSpd = ivalue;			break;
			case IVDataFormat.eEffectType.Pierce:			TreasureRarePierce = ivalue;		break;
			case IVDataFormat.eEffectType.SkillDamage:		TreasureRareSkillDmg = ivalue;		break;
			case IVDataFormat.eEffectType.SkillCool:		TreasureRareSkillCool = ivalue;		break;
			case IVDataFormat.eEffectType.HealPerSec:		TreasureRareHealSec = ivalue;		break;
			case IVDataFormat.eEffectType.GoldDropRate:		TreasureRareStageGold = ivalue;		break;
			case IVDataFormat.eEffectType.ExpDropRate:		TreasureRareStageExp = ivalue;		break;
			case IVDataFormat.eEffectType.ChestDropRate:	TreasureRareStageChest = ivalue;	break;
			case IVDataFormat.eEffectType.PetBoxDropRate:	TreasureRareStagePetBox = ivalue;	break;
			default:	return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Always rebuilds skill damage, because activeLvDamage is applied as a multiplier to the
	/// skill-damage sum.
	/// </summary>
	public void SetSkillLv(int ivalue)
	{
		activeLvDamage = ivalue;
		CalcCharStat(IVDataFormat.eEffectType.SkillDamage);
	}

	/// <summary>
	/// Replaces the passive value only for keys preset in dicPassiveValues. Other types change
	/// nothing and trigger no recalc.
	/// </summary>
	public void ChangePassiveStat(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		if(dicPassiveValues.ContainsKey(type))
		{
			dicPassiveValues[type] = ivalue;
			if(brecalc)	CalcCharStat(type);
		}
	}

	/// <summary>
	/// With brecalc false, the petAtkBaseLast-style values keep their old scaling until
	/// CalcPetEquip runs.
	/// </summary>
	public void SetPetLv(int ivalue, bool brecalc)
	{
		petLv = ivalue;
		if(brecalc)	CalcPetEquip();
	}

	/// <summary>
	/// Rebuilds one pet slot from up to three typed values. Types other than AtkBase, HpBase and
	/// Pierce are ignored. When two arguments share a type, the later one wins: type1 AtkBase 100
	/// and type3 AtkBase 50 leaves 50. slotindex must be 0 to 2, or the array access throws.
	/// </summary>
	public void SetPetEquip(int slotindex, IVDataFormat.eEffectType type1, long ivalue1, IVDataFormat.eEffectType type2, long ivalue2, IVDataFormat.eEffectType type3, long ivalue3, bool brecalc)
	{
		petAtkBases[slotindex] = 0;
		petHpBases[slotindex] = 0;
		petPierces[slotindex] = 0;

		switch(type1)
		{
			case IVDataFormat.eEffectType.AtkBase:			petAtkBases[slotindex] = ivalue1;		break;
			case IVDataFormat.eEffectType.HpBase:			petHpBases[slotindex] = ivalue1;		break;
			case IVDataFormat.eEffectType.Pierce:			petPierces[slotindex] = ivalue1;		break;
		}

		switch(type2)
		{
			case IVDataFormat.eEffectType.AtkBase:			petAtkBases[slotindex] = ivalue2;		break;
			case IVDataFormat.eEffectType.HpBase:			petHpBases[slotindex] = ivalue2;		break;
			case IVDataFormat.eEffectType.Pierce:			petPierces[slotindex] = ivalue2;		break;
		}

		switch(type3)
		{
			case IVDataFormat.eEffectType.AtkBase:			petAtkBases[slotindex] = ivalue3;		break;
			case IVDataFormat.eEffectType.HpBase:			petHpBases[slotindex] = ivalue3;		break;
			case IVDataFormat.eEffectType.Pierce:			petPierces[slotindex] = ivalue3;		break;
		}

		if(brecalc)	CalcPetEquip();
	}

	/// <summary>
	/// Sums the three slots for each stat and applies the pet level share. For example, 100 + 200 +
	/// 300 = 600 at petLv 500000 gives 600 * 1500000 / 1000000 = 900. The affected totals are
	/// rebuilt afterward.
	/// </summary>
	void CalcPetEquip()
	{
		petAtkBaseLast = (petAtkBases[0] + petAtkBases[1] + petAtkBases[2]) * (1000000 + petLv) / 1000000;
		petHpBaseLast = (petHpBases[0] + petHpBases[1] + petHpBases[2]) * (1000000 + petLv) / 1000000;
		petPierceLast = (petPierces[0] + petPierces[1] + petPierces[2]) * (1000000 + petLv) / 1000000;

		CalcCharStat(IVDataFormat.eEffectType.AtkBase);
		CalcCharStat(IVDataFormat.eEffectType.HpBase);
		CalcCharStat(IVDataFormat.eEffectType.Pierce);
	}

	/// <summary>
	/// Replaces one pet extra line, using the same subtract-old, add-new bookkeeping as
	/// SetGearExtra. For example, slotindex 2 with islot 3 maps to 11.
	/// </summary>
	public void SetPetExtra(int slotindex, int islot, IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		int aidx = slotindex * 4 + islot;

		// An out-of-range index stores nothing but still runs the full recalc when brecalc is set.
		if(aidx < 0 || aidx >= petExtraValues.Length)
		{
			if(brecalc)	CalcAllStat();
			return;
		}

		if(petExtraTypes[aidx] != IVDataFormat.eEffectType.None)
			petExtraEfcs[petExtraTypes[aidx]] -= petExtraValues[aidx];

		petExtraTypes[aidx] = type;
		petExtraValues[aidx] = ivalue;

		// The type must be a key of petExtraEfcs, which InitExtra sets up, or the indexer throws.
		if(type != IVDataFormat.eEffectType.None)
			petExtraEfcs[type] += ivalue;

		if(brecalc)	CalcAllStat();
	}

	long GetPetExtra(IVDataFormat.eEffectType type)
	{
		if(petExtraEfcs.ContainsKey(type))
			return petExtraEfcs[type];
		else
			return 0;
	}

	/// <summary>
	/// Adds into the costume total, so removing an effect takes a negative value. Types that are
	/// not keys are ignored.
	/// </summary>
	public void AddCostumeEfc(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		if(dicCosValues.ContainsKey(type))
		{
			dicCosValues[type] += ivalue;
			if(brecalc)	CalcCharStat(type);
		}
	}

	/// <summary>
	/// Returns the live dictionary, not a copy. Writes through it change the inputs without any
	/// recalc.
	/// </summary>
	public Dictionary<IVDataFormat.eEffectType, long> GetCostumeEfcs()
	{
		return dicCosValues;
	}

	/// <summary>
	/// Same accumulate-and-ignore rule as AddCostumeEfc, applied to titles.
	/// </summary>
	public void AddTitleEfc(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		if(dicTitleValues.ContainsKey(type))
		{
			dicTitleValues[type] += ivalue;
			if(brecalc)	CalcCharStat(type);
		}
	}

	public Dictionary<IVDataFormat.eEffectType, long> GetTitleEfcs()
	{
		return dicTitleValues;
	}

	/// <summary>
	/// Replaces all four PvP factors. The recalc passes AtkAble and HpAble, which land in the
	/// attack and HP cases of CalcCharStat.
	/// </summary>
	public void SetPvpTier(long iatkable, long ihpable, long iatkwill, long ihpwill)
	{
		PvpAtkAble = iatkable;
		PvpHpAble = ihpable;
		PvpAtkWill = iatkwill;
		PvpHpWill = ihpwill;

		CalcCharStat(IVDataFormat.eEffectType.AtkAble);
		CalcCharStat(IVDataFormat.eEffectType.HpAble);
	}

	/// <summary>
	/// Sets one ad buff. Types other than AtkBuff, GoldDropRate and ExpDropRate return without a
	/// recalc.
	/// </summary>
	public void OnAdBuff(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBuff:			adBuffAttack = ivalue;		break;
			case IVDataFormat.eEffectType.GoldDropRate:		adBuffStageGold = ivalue;	break;
			case IVDataFormat.eEffectType.ExpDropRate:		adBuffStageExp = ivalue;	break;
			default:
				return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Mirrors OnAdBuff by zeroing the matching field.
	/// </summary>
	public void OffAdBuff(IVDataFormat.eEffectType type, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBuff:			adBuffAttack = 0;		break;
			case IVDataFormat.eEffectType.GoldDropRate:		adBuffStageGold = 0;	break;
			case IVDataFormat.eEffectType.ExpDropRate:		adBuffStageExp = 0;		break;
			default:
				return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Loads the three hot-time values from entry 5 of the event list. The cast to long drops any
	/// fraction. The drop-rate totals are always rebuilt afterward.
	/// </summary>
	public void OnHotTime()
	{
		hotTimeGold = (long)DataHandler.GetEvents()[5].scale1;
		hotTimeExp = (long)DataHandler.GetEvents()[5].scale2;
		hotTimeChest = (long)DataHandler.GetEvents()[5].scale3;
		CalcCharStat(IVDataFormat.eEffectType.GoldDropRate);
		CalcCharStat(IVDataFormat.eEffectType.ExpDropRate);
		CalcCharStat(IVDataFormat.eEffectType.ChestDropRate);
	}


	/// <summary>
	/// Zeroing the values returns gold and exp to a neutral multiplier of 1 and removes the chest
	/// addition, once the totals are rebuilt below.
	/// </summary>
	public void OffHotTime()
	{
        hotTimeGold = 0;
        hotTimeExp = 0;
        hotTimeChest = 0;

        CalcCharStat(IVDataFormat.eEffectType.GoldDropRate);
        CalcCharStat(IVDataFormat.eEffectType.ExpDropRate);
        CalcCharStat(IVDataFormat.eEffectType.ChestDropRate);
	}

	///////////////////////////
	/// Guardian
	///////////////////////////

	public void GuardianGrowReset()
	{
		// Clears guardian growth without any recalc, so the totals keep the old guardian
		// contributions until they are recomputed.
		guardianAtkBase = 0;
		guardianHpBase = 0;
		guardianAtkBuff = 0;
		guardianHpBuff = 0;
		guardianCrtDam = 0;
		guardianMov = 0;
		guardianSpd = 0;
		guardianPierce = 0;
		guardianSkillDmg = 0;
		guardianSkillCool = 0;
		guardianHealSec = 0;
        guardianStageGold = 0;
        guardianStageExp = 0;
        guardianStageChest = 0;
        guardianStagePetBox = 0;
    }

	public void GuardianAwakenReset()
	{
		// Clears guardian awakening without any recalc. SetGuardianAwakenStat calls it before
		// adding lines again.
		guardianAwakenAtkBase = 0;
		guardianAwakenHpBase = 0;
		guardianAwakenAtkBuff = 0;
		guardianAwakenHpBuff = 0;
		guardianAwakenCrtDam = 0;
		guardianAwakenMov = 0;
		guardianAwakenSpd = 0;
		guardianAwakenPierce = 0;
		guardianAwakenSkillDmg = 0;
		guardianAwakenSkillCool = 0;
		guardianAwakenHealSec = 0;
        guardianAwakenStageGold = 0;
        guardianAwakenStageExp = 0;
        guardianAwakenStageChest = 0;
        guardianAwakenStagePetBox = 0;
    }

	/// <summary>
	/// Adds into guardian growth. Types outside the listed cases return without a recalc.
	/// </summary>
	public void ChangeGuardianGrowStat(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			guardianAtkBase	+= ivalue;		break;
			case IVDataFormat.eEffectType.HpBase:			guardianHpBase += ivalue;		break;
			case IVDataFormat.eEffectType.AtkBuff:			guardianAtkBuff	+= ivalue;		break;
			case IVDataFormat.eEffectType.HpBuff:			guardianHpBuff += ivalue;		break;
			case IVDataFormat.eEffectType.CrtDam:			guardianCrtDam += ivalue;		break;
			case IVDataFormat.eEffectType.Mov:				guardianMov	+= ivalue;			break;
			case IVDataFormat.eEffectType.Spd:				guardianSpd	+= ivalue;			break;
			case IVDataFormat.eEffectType.Pierce:			guardianPierce += ivalue;		break;
			case IVDataFormat.eEffectType.SkillDamage:		guardianSkillDmg += ivalue;		break;
			case IVDataFormat.eEffectType.SkillCool:		guardianSkillCool += ivalue;	break;
			case IVDataFormat.eEffectType.HealPerSec:		guardianHealSec	+= ivalue;		break;
			case IVDataFormat.eEffectType.GoldDropRate:		guardianStageGold += ivalue;	break;
			case IVDataFormat.eEffectType.ExpDropRate:		guardianStageExp += ivalue;		break;
			case IVDataFormat.eEffectType.ChestDropRate:	guardianStageChest += ivalue;	break;
			case IVDataFormat.eEffectType.PetBoxDropRate:	guardianStagePetBox += ivalue;	break;
			default:
				return;
		}

		if(brecalc)	CalcCharStat(type);
	}

	/// <summary>
	/// Adds into guardian awakening. Types outside the listed cases are dropped silently.
	/// </summary>
	public void ChangeGuardianAwakenStat(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
	{
		switch(type)
		{
			case IVDataFormat.eEffectType.AtkBase:			guardianAwakenAtkBase += ivalue;		break;
			case IVDataFormat.eEffectType.HpBase:			guardianAwakenHpBase += ivalue;		break;
			case IVDataFormat.eEffectType.AtkBuff:			guardianAwakenAtkBuff += ivalue;		break;
			case IVDataFormat.eEffectType.HpBuff:			guardianAwakenHpBuff += ivalue;		break;
			case IVDataFormat.eEffectType.CrtDam:			guardianAwakenCrtDam += ivalue;		break;
			case IVDataFormat.eEffectType.Mov:				guardianAwakenMov += ivalue;		break;
			case IVDataFormat.eEffectType.Spd:				guardianAwakenSpd += ivalue;			break;
			case IVDataFormat.eEffectType.Pierce:			guardianAwakenPierce += ivalue;		break;
			case IVDataFormat.eEffectType.SkillDamage:		guardianAwakenSkillDmg += ivalue;		break;
			case IVDataFormat.eEffectType.SkillCool:		guardianAwakenSkillCool += ivalue;	break;
			case IVDataFormat.eEffectType.HealPerSec:		guardianAwakenHealSec += ivalue;		break;
			case IVDataFormat.eEffectType.GoldDropRate:		guardianAwakenStageGold += ivalue;	break;
			case IVDataFormat.eEffectType.ExpDropRate:		guardianAwakenStageExp += ivalue;		break;
			case IVDataFormat.eEffectType.ChestDropRate:	guardianAwakenStageChest += ivalue;	break;
			case IVDataFormat.eEffectType.PetBoxDropRate:	guardianAwakenStagePetBox += ivalue;	break;
			default:
				return;
		}

		if(brecalc)	CalcCharStat(type);
	}

    /// <summary>
    /// Adds a growth value with no recalc. Calling it twice with the same ability doubles the
    /// value.
    /// </summary>
    public void SetGuardianStat(IVDataFormat.eEffectType ability, long count)
    {
        ChangeGuardianGrowStat(ability, count, false);
    }

    /// <summary>
    /// Rebuilds guardian awakening from each playing guardian's extra lines. Guardians are indexed
    /// from 1 to the count, and negative extra ids mean an empty line. Nothing is recalculated here.
    /// </summary>
    public void SetGuardianAwakenStat()
    {
        GuardianAwakenReset();

        // The loop runs from 1 to Count inclusive, matching the numbering GetPlayGuardian expects
        // here.
        for (int i = 1; i <= DataHandler.GetPlayGuardians().Count; ++i)
        {
            for (int j = 0; j < DataHandler.GetPlayGuardian(i).extras.Length; ++j)
            {
                if (DataHandler.GetPlayGuardian(i).extras[j] < 0) continue;

                // Each extra id is looked up twice, once for the type and once for the value.
                // Types that ChangeGuardianAwakenStat does not handle are dropped, and the caller
                // must run a recalc afterward.
                ChangeGuardianAwakenStat(DataHandler.GetExtraAbility(DataHandler.GetPlayGuardian(i).extras[j]).abilityType,
                    DataHandler.GetExtraAbility(DataHandler.GetPlayGuardian(i).extras[j]).abilityValue, false);
            }
        }
    }

    #region Relic
    /// <summary>
    /// Clears the relic inputs, including the dungeon-gold share, without any recalc.
    /// </summary>
    public void RelicStatReset()
    {
        RelicDgGoldBase = 0;
        RelicAtkBase = 0;
        RelicHpBase = 0;
        RelicAtkBuff = 0;
        RelicHpBuff = 0;
        RelicCrtDam = 0;
        RelicMov = 0;
        RelicSpd = 0;
        RelicPierce = 0;
        RelicSkillDmg = 0;
        RelicSkillCool = 0;
        RelicHealSec = 0;
        RelicStageGold = 0;
        RelicStageExp = 0;
        RelicStageChest = 0;
        RelicStagePetBox = 0;
    }

    /// <summary>
    /// Adds into relic inputs. Besides the usual stats it accepts DgGoldBonus, which only
    /// CharDgGoldBonus reads.
    /// </summary>
    public void ChangeRelicStat(IVDataFormat.eEffectType type, long ivalue, bool brecalc)
    {
        switch (type)
        {
            case IVDataFormat.eEffectType.AtkBase: RelicAtkBase += ivalue; break;
            case IVDataFormat.eEffectType.HpBase: RelicHpBase += ivalue; break;
            case IVDataFormat.eEffectType.AtkBuff: RelicAtkBuff += ivalue; break;
            case IVDataFormat.eEffectType.HpBuff: RelicHpBuff += ivalue; break;
            case IVDataFormat.eEffectType.CrtDam: RelicCrtDam += ivalue; break;
            case IVDataFormat.eEffectType.Mov: RelicMov += ivalue; break;
            case IVDataFormat.eEffectType.Spd: RelicSpd += ivalue; break;
            case IVDataFormat.eEffectType.Pierce: RelicPierce += ivalue; break;
            case IVDataFormat.eEffectType.SkillDamage: RelicSkillDmg += ivalue; break;
            case IVDataFormat.eEffectType.SkillCool: RelicSkillCool += ivalue; break;
            case IVDataFormat.eEffectType.HealPerSec: RelicHealSec += ivalue; break;
            case IVDataFormat.eEffectType.GoldDropRate: RelicStageGold += ivalue; break;
            case IVDataFormat.eEffectType.ExpDropRate: RelicStageExp += ivalue; break;
            case IVDataFormat.eEffectType.ChestDropRate: RelicStageChest += ivalue; break;
            case IVDataFormat.eEffectType.PetBoxDropRate: RelicStagePetBox += ivalue; break;
            case IVDataFormat.eEffectType.DgGoldBonus: RelicDgGoldBase += ivalue; break;
            default:
                return;
        }

        if (brecalc) CalcCharStat(type);
    }
    #endregion

    /// <summary>
    /// Refreshes every total in dependency-free order.
    /// </summary>
    public void CalcAllStat()
	{
		// Battle power is not part of this sequence, so CalcBattlePower has to follow when it is
		// needed. The AtkBase and HpBase calls also cover the Able, Will and Buff types, since
		// they share those cases.
		CalcCharStat(IVDataFormat.eEffectType.AtkBase);
		CalcCharStat(IVDataFormat.eEffectType.HpBase);
		CalcCharStat(IVDataFormat.eEffectType.CrtDam);
		CalcCharStat(IVDataFormat.eEffectType.CrtRate);
		CalcCharStat(IVDataFormat.eEffectType.Mov);
		CalcCharStat(IVDataFormat.eEffectType.Spd);
		CalcCharStat(IVDataFormat.eEffectType.Pierce);
		CalcCharStat(IVDataFormat.eEffectType.GoldDropRate);
		CalcCharStat(IVDataFormat.eEffectType.ExpDropRate);
		CalcCharStat(IVDataFormat.eEffectType.ChestDropRate);
		CalcCharStat(IVDataFormat.eEffectType.PetBoxDropRate);
		CalcCharStat(IVDataFormat.eEffectType.DgGoldBonus);
		CalcCharStat(IVDataFormat.eEffectType.DgReinStoneBonus);
		CalcCharStat(IVDataFormat.eEffectType.DgPetBonus);
        CalcCharStat(IVDataFormat.eEffectType.DgAwakneStoneBonus);
		CalcCharStat(IVDataFormat.eEffectType.SkillDamage);
		CalcCharStat(IVDataFormat.eEffectType.SkillCool);
		CalcCharStat(IVDataFormat.eEffectType.HealPerSec);
		CalcCharStat(IVDataFormat.eEffectType.EnemyAtk);
		CalcCharStat(IVDataFormat.eEffectType.EnemyHp);
	}

	void CalcCharStat(IVDataFormat.eEffectType type)
	{
		// Each case rebuilds one total from every source that feeds it. Types with no case, such
		// as Pierce, leave every total unchanged.
		switch(type)
		{
			//BasicType : %값
			case IVDataFormat.eEffectType.Mov:
				// Movement is 1000000 plus additive shares. For example, lvPointMov 50000 with
				// everything else at 0 gives 1050000.
				totalMov =		  1000000
								+ enhanceMov
								+ lvPointMov
								+ awakenMov
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureMov
								+ TreasureRareMov
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenMov
                                + guardianMov
                                + RelicMov;
				break;
			case IVDataFormat.eEffectType.Spd:
				totalSpd =		  1000000
                                + enhanceSpd
								+ lvPointSpd
								+ awakenSpd
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureSpd
								+ TreasureRareSpd
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenSpd
                                + guardianSpd
                                + RelicSpd;
				break;
			case IVDataFormat.eEffectType.CrtDam:
				// Crit damage has no 1000000 base, so it is 0 when no source contributes.
				totalCrtDam =	  enhanceCrtDam
								+ lvPointCrtDam
								+ awakenCrtDam
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureCrtDam
								+ TreasureRareCrtDam
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenCrtDam
                                + guardianCrtDam
                                + RelicCrtDam;
				break;
			case IVDataFormat.eEffectType.SkillDamage:
				// The additive skill-damage shares are scaled by the skill level afterward. For
				// example, a sum of 1200000 with activeLvDamage 100000 gives 1200000 * 1100000 /
				// 1000000 = 1320000, computed in float.
				totalSkillDmg =	    1000000
								+ awakenSkillDmg
								+ dicPassiveValues[type]
								+ TreasureSkillDmg
								+ TreasureRareSkillDmg
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenSkillDmg
                                + guardianSkillDmg
                                + RelicSkillDmg;
				totalSkillDmg = totalSkillDmg * (1000000f + activeLvDamage) / 1000000f;
				break;
			case IVDataFormat.eEffectType.SkillCool:
				// Cooldown reduction and heal per second are plain sums with no base, and gear and
				// pet extras do not feed them.
				totalSkillCool =  awakenSkillCool
								+ dicPassiveValues[type]
								+ TreasureSkillCool
								+ TreasureRareSkillCool
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenSkillCool
                                + guardianSkillCool
                                + RelicSkillCool;
				break;
			case IVDataFormat.eEffectType.HealPerSec:
				totalHpHealSec	= awakenHealSec
								+ dicPassiveValues[type]
								+ TreasureHealSec
								+ TreasureRareHealSec
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenHealSec
                                + guardianHealSec
                                + RelicHealSec;
				break;
			case IVDataFormat.eEffectType.GoldDropRate:
				// The additive gold sum is multiplied by the hot-time factor, which uses float
				// division. For example, a sum of 1100000 with hotTimeGold 1000000 gives 1100000 *
				// 2.0 = 2200000.
				CharStageGold =  ((1000000 + lvPointStageGold
								+ awakenStageGold
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureStageGold
								+ TreasureRareStageGold
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
								+ adBuffStageGold
                                + guardianAwakenStageGold
                                + guardianStageGold
                                + RelicStageGold)
								* ((1000000 + hotTimeGold) / 1000000f));
				break;
			case IVDataFormat.eEffectType.ExpDropRate:
				CharStageExp =	 ((1000000 + lvPointStageExp
								+ awakenStageExp
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureStageExp
								+ TreasureRareStageExp
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
								+ adBuffStageExp
                                + guardianAwakenStageExp
                                + guardianStageExp
                                + RelicStageExp)
								* ((1000000 + hotTimeExp) / 1000000f));
				break;
			case IVDataFormat.eEffectType.ChestDropRate:
				// For chests, hot time is added rather than multiplied, and there is no 1000000
				// base.
				CharStageChest =	 (lvPointStageChest
								+ awakenStageChest
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureStageChest
								+ TreasureRareStageChest
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenStageChest
                                + guardianStageChest
                                + RelicStageChest)
								+ hotTimeChest;
				break;
			case IVDataFormat.eEffectType.PetBoxDropRate:
				// Pet-box rate is a plain sum with no base and no hot-time or ad share.
				CharStagePetBox =	  lvPointStagePetBox
								+ awakenStagePetBox
								+ dicPassiveValues[type]
								+ GetGearExtra(type)
								+ TreasureStagePetBox
								+ TreasureRareStagePetBox
								+ GetPetExtra(type)
								+ dicCosValues[type]
								+ dicTitleValues[type]
                                + guardianAwakenStagePetBox
                                + guardianStagePetBox
                                + RelicStagePetBox;
				break;
			case IVDataFormat.eEffectType.EnemyAtk:
				// Enemy attack reduction comes only from passives, costumes and titles.
				totalEnemyAtk =	dicPassiveValues[type]
								+ dicCosValues[type]
								+ dicTitleValues[type];
				break;
			// Any of these four types rebuilds the whole attack chain, since attack is one
			// compounded value.
			case IVDataFormat.eEffectType.AtkBase:
			case IVDataFormat.eEffectType.AtkAble:
			case IVDataFormat.eEffectType.AtkWill:
			case IVDataFormat.eEffectType.AtkBuff:
				// Attack starts from enhance plus level points and is then multiplied layer by
				// layer. Each layer truncates, so the order of the calls changes the result. For
				// example, base 1000 with weapon plus shoes at 50000 gives 1000 * 150000 / 100000
				// = 1500, and a later CalcBaseInt factor of 200000 gives 1500 * 1200000 / 1000000
				// = 1800.
				System.Numerics.BigInteger biAtk = enhanceAtkBase
				+ lvPointAtkBase;
				// Values summed by SumContentStatLong add into one factor, while separate
				// arguments to CalcBaseLong or CalcBaseInt each multiply on their own.
				biAtk = CalcBaseLong(biAtk, SumContentStatLong(gearWeaponAtkBaseLast, gearShoesAtkBaseLast));
				biAtk = CalcBaseLong(biAtk, SumContentStatLong(gearRingAtkBaseLast, gearEarAtkBaseLast, gearNeckAtkBaseLast));
				// The two treasures and the pet sum act here as three compounding factors on the
				// 100000 scale.
				biAtk = CalcBaseLong(biAtk, TreasureAtkBase, TreasureRareAtkBase, petAtkBaseLast);
				// Gear and pet extra AtkBase, awakening and both guardian attack values combine
				// into a single share on the 1000000 scale.
				biAtk = CalcBaseInt(biAtk, SumContentStatLong(GetGearExtra(IVDataFormat.eEffectType.AtkBase), GetPetExtra(IVDataFormat.eEffectType.AtkBase), awakenAtkBase, guardianAwakenAtkBase, guardianAtkBase));
				biAtk = CalcBaseInt(biAtk, RelicAtkBase);
				biAtk = CalcBaseInt(biAtk, dicCosValues[IVDataFormat.eEffectType.AtkBase], dicTitleValues[IVDataFormat.eEffectType.AtkBase], dicPassiveValues[IVDataFormat.eEffectType.AtkBase]);
				// The dungeon awakening factor and both PvP attack factors compound last, before
				// the ad buff is applied.
				biAtk = CalcBaseInt(biAtk, awakenAtkBuffDg, PvpAtkAble, PvpAtkWill);
				// The ad buff is applied last, to totalAtkAd only. Without an ad, totalAtkAd equals totalAtk.
				System.Numerics.BigInteger biAdBuff = adBuffAttack + IVDataFormat.dConst.RateMaxBi;
				totalAtk = biAtk;
				totalAtkAd = biAtk * biAdBuff / IVDataFormat.dConst.RateMaxBi;
				break;
			case IVDataFormat.eEffectType.HpBase:
			case IVDataFormat.eEffectType.HpAble:
			case IVDataFormat.eEffectType.HpWill:
			case IVDataFormat.eEffectType.HpBuff:
				// HP follows the same layer order as attack but has no dungeon factor or ad buff,
				// so totalHp is the final value.
				System.Numerics.BigInteger biHp = enhanceHpBase
				+ lvPointHpBase;
				biHp = CalcBaseLong(biHp, SumContentStatLong(gearCapeHpBaseLast, gearHatHpBaseLast));
				biHp = CalcBaseLong(biHp, SumContentStatLong(gearEarHpBaseLast,gearNeckHpBaseLast, gearRingHpBaseLast));
				biHp = CalcBaseLong(biHp, TreasureHpBase, TreasureRareHpBase, petHpBaseLast);
				biHp = CalcBaseInt(biHp, SumContentStatLong(GetPetExtra(IVDataFormat.eEffectType.HpBase), GetGearExtra(IVDataFormat.eEffectType.HpBase), awakenHpBase, guardianAwakenHpBase, guardianHpBase));
				biHp = CalcBaseInt(biHp, RelicHpBase);
				biHp = CalcBaseInt(biHp, dicCosValues[IVDataFormat.eEffectType.HpBase], dicTitleValues[IVDataFormat.eEffectType.HpBase], dicPassiveValues[IVDataFormat.eEffectType.HpBase]);
				biHp = CalcBaseInt(biHp, PvpHpAble, PvpHpWill);
				totalHp = biHp;
				break;
			case IVDataFormat.eEffectType.CrtRate:
				// The cast keeps enhanceCrtRate's 1000000-based value as is.
				totalCrtRate = (int)enhanceCrtRate;
				break;
			//dungeon
			case IVDataFormat.eEffectType.DgGoldBonus:
				// Dungeon bonuses are 1000000 plus costume and title shares, and gold also adds
				// the relic share. With nothing set, each bonus is 1000000.
				CharDgGoldBonus = 1000000 + dicCosValues[type] + dicTitleValues[type] + RelicDgGoldBase;
				break;
			case IVDataFormat.eEffectType.DgReinStoneBonus:
				CharDgReinStoneBonus = 1000000 + dicCosValues[type] + dicTitleValues[type];
				break;
			case IVDataFormat.eEffectType.DgPetBonus:
				CharDgPetBonus = 1000000 + dicCosValues[type] + dicTitleValues[type];
				break;
			case IVDataFormat.eEffectType.DgAwakneStoneBonus:
				CharDgAwakenStoneBonus = 1000000 + dicCosValues[type] + dicTitleValues[type];
				break;
			case IVDataFormat.eEffectType.EnemyHp:
				totalEnemyHp =	dicPassiveValues[type]
								+ dicCosValues[type]
								+ dicTitleValues[type];
				break;
		}
	}

	public void CalcBattlePower()
	{
		// Weights attack five times HP, using totalAtk without the ad buff. For example, attack
		// 1800 and HP 10000 give 19000. It reads cached totals, so call it after the recalc.
		battlePower = totalAtk * 5 + totalHp * 1;
	}

	/// <summary>
	/// Adds up to five values, with missing ones as 0. It is used to fold several sources into one
	/// multiplicative factor.
	/// </summary>
	long SumContentStatLong(long lvalue1, long lvalue2 = 0, long lvalue3 = 0, long lvalue4 = 0, long lvalue5 = 0) { return lvalue1 + lvalue2 + lvalue3 + lvalue4 + lvalue5;
	}

    long SumGuardianStatLong(long lvalue1, long lvalue2 = 0, long lvalue3 = 0, long lvalue4 = 0, long lvalue5 = 0)
    {
        return lvalue1 + lvalue2 + lvalue3 + lvalue4 + lvalue5;
    }

	/// <summary>
	/// Applies each non-zero value as a factor of (100000 + v) / 100000, truncating after each
	/// step. Zero values are skipped. For example, Base 1000 with v1 50000 and v2 -20000 gives 1500
	/// and then 1500 * 80000 / 100000 = 1200.
	/// </summary>
	System.Numerics.BigInteger CalcBaseLong(System.Numerics.BigInteger Base, long lvalue1, long lvalue2 = 0, long lvalue3 = 0, long lvalue4 = 0, long lvalue5 = 0)
	{
		if(lvalue1 != 0)
		{
			Base = Base * (100000 + lvalue1);
			Base = Base / 100000;
		}
		if(lvalue2 != 0)
		{
			Base = Base * (100000 + lvalue2);
			Base = Base / 100000;
		}
		if(lvalue3 != 0)
		{
			Base = Base * (100000 + lvalue3);
			Base = Base / 100000;
		}
		if(lvalue4 != 0)
		{
			Base = Base * (100000 + lvalue4);
			Base = Base / 100000;
		}
		if(lvalue5 != 0)
		{
			Base = Base * (100000 + lvalue5);
			Base = Base / 100000;
		}
		return Base;
	}
				  
	/// <summary>
	/// Same compounding as CalcBaseLong, but on a 1000000 scale. For example, 1800 with 100000
	/// gives 1800 * 1100000 / 1000000 = 1980.
	/// </summary>
	System.Numerics.BigInteger CalcBaseInt(System.Numerics.BigInteger Base, long ivalue1, long ivalue2 = 0, long ivalue3 = 0, long ivalue4 = 0, long ivalue5 = 0)
	{
		if(ivalue1 != 0)
		{
			Base = Base * (1000000 + ivalue1);
			Base = Base / 1000000;
		}
		if(ivalue2 != 0)
		{
			Base = Base * (1000000 + ivalue2);
			Base = Base / 1000000;
		}
		if(ivalue3 != 0)
		{
			Base = Base * (1000000 + ivalue3);
			Base = Base / 1000000;
		}
		if(ivalue4 != 0)
		{
			Base = Base * (1000000 + ivalue4);
			Base = Base / 1000000;
		}
		if(ivalue5 != 0)
		{
			Base = Base * (1000000 + ivalue5);
			Base = Base / 1000000;
		}
		return Base;
	}

	//////////////////////
	/// GET
	/////////////////////

	public System.Numerics.BigInteger GetBattlePower() { return battlePower; }

	/// <summary>
	/// Returns the cached value, so it reflects only the last attack recalc.
	/// </summary>
	public System.Numerics.BigInteger GetCharAtk() { return totalAtkAd; }						// 캐릭터 공격력

	public System.Numerics.BigInteger GetCharAtkExcAd() { return totalAtk; }					// 캐릭터 공격력 - 광고 버프 제외

	/// <summary>
	/// Scales the cached attack by awakenAtkBuffDg over RateMaxBi. Without a dungeon awakening set,
	/// the factor is 0 and so is the result.
	/// </summary>
	public System.Numerics.BigInteger GetCharAtkDg()
	{
		System.Numerics.BigInteger biDgBuff = awakenAtkBuffDg;								// 캐릭터 공격력 - 각성석 버프
		return totalAtk * biDgBuff / IVDataFormat.dConst.RateMaxBi;
	}

	/// <summary>
	/// Starts from 1 and applies the level-scaled gear HP values, rare-treasure HP, the pet HP sum
	/// and the pet and gear HpBase extras as compounding CalcBaseLong factors. It then converts the
	/// result to float.
	/// </summary>
	public float getHpPer()
	{
		System.Numerics.BigInteger biHpPer = CalcBaseLong(1, gearCapeHpBaseLast, gearHatHpBaseLast, gearEarHpBaseLast, gearNeckHpBaseLast, gearRingHpBaseLast);
		biHpPer = CalcBaseLong(biHpPer, TreasureRareHpBase, petHpBaseLast, GetPetExtra(IVDataFormat.eEffectType.HpBase), GetGearExtra(IVDataFormat.eEffectType.HpBase));

		return (float)biHpPer;
	}

	public System.Numerics.BigInteger GetCharHp() { return totalHp; }							// 캐릭터 체력
	public float GetCharCrtDam() { return totalCrtDam; }										// 캐릭터 크리티컬 데미지 추가
	public int GetCharCrtRate() { return totalCrtRate; }

	public float GetCharMov() { return totalMov; }												// 캐릭터 이동속도
	public float GetCharSpd() { return totalSpd; }												// 캐릭터 공격속도

	/// <summary>
	/// Drop rates come back in the scale their formulas produce: gold and exp around a 1000000
	/// base, chest and pet box as plain sums.
	/// </summary>
	public float GetGoldDropRate() { return CharStageGold; }
	public float GetExpDropRate() { return CharStageExp; }
	public float GetChestDropRate() { return CharStageChest; }
	public float GetPetBoxDropRate() { return CharStagePetBox; }

	/// <summary>
	/// Skill damage includes the 1000000 base and the skill-level scaling. Cooldown reduction has
	/// no base.
	/// </summary>
	public float GetSkillDamage() { return totalSkillDmg; }
	public float GetSkillCooldownReduce() { return totalSkillCool; }

	public float GetHpHealPerSec() { return totalHpHealSec; }

	/// <summary>
	/// Each dungeon bonus is 1000000 when no source contributes.
	/// </summary>
	public float GetDgGoldBonus() { return CharDgGoldBonus; }
	public float GetDgReinStoneBonus() { return CharDgReinStoneBonus; }
	public float GetDgPetBonus() { return CharDgPetBonus; }
	public float GetDgAwakenStoneBonus() { return CharDgAwakenStoneBonus; }

	/// <summary>
	/// Both values are plain sums of passive, costume and title shares, and 0 when none are set.
	/// </summary>
	public float GetEnemyAtkDec() { return totalEnemyAtk; }
	public float GetEnemyHpDec() { return totalEnemyHp; }
}

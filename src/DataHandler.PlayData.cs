/*
 * Holds the player's state in static fields, split between what the server supplies through
 * SetUserData and what is kept only on the device. The static constructor runs InitPlayData, which
 * builds a new player's defaults from the data tables. LoadData then lays whatever ES3 holds over
 * those defaults, and SaveData writes the same keys back. Gameplay calls such as AddRecord,
 * AddGoods and the resets change this state and set IsNeedDataSave, which OnSaveDataServer clears.
 * Profile-title checks and notice state also live here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;
using IVDataFormat;

/// <summary>
/// The player's data: what the server keeps (user, goods, boxes, records, events) and what is kept
/// on the device (costume, skills, gear, pets, awakening, buffs), with the local save and load.
/// </summary>
public static partial class DataHandler
{
    public static nPlayUser PlayData { get; private set; }
    public static nPlayCurrency Goods { get; private set; }
    public static nPlayCostume PlayCostume { get; private set; }
    public static nAwakenSlot AwakenSlot { get; private set; }
    public static nPlayPvp pvpPlay { get; private set; }
    /// <summary>
    /// Set when the player's data changed since the last server save.
    /// </summary>
    public static bool IsNeedDataSave { get; private set; }

    /// <summary>
    /// The daily record is replaced by ResetDailyRecord at each daily reset. The total record keeps
    /// growing; AddRecord adds to both.
    /// </summary>
    static nPlayRecord PlayerDailyRecord;
    static nPlayRecord PlayerTotalRecord;
    /// <summary>
    /// One entry per row of the RepeatQuest table, created by InitPlayData with only its id set.
    /// </summary>
    static List<nPlayQuest> playQuestRepeat;
    static nPlayDungeon PlayDgAwaken;
    static nPlayDungeon PlayDgGold;
    static nPlayDungeon PlayDgReinStone;
    static nPlayDungeon PlayDgAwakenStone;
    static nPlayDungeon PlayDgPet;
    static nPlayBuff PlayBuff;
    static nPlayBox PlayBox;
    static nPlayEvent playEventRoulette;
    static nPlayEvent playEventRaise;
    static nPlayEvent playEventTrade;

    /// <summary>
    /// Skill, costume and set rows are copied from the tables into these dictionaries, keyed by row
    /// id. Owned and level state is kept on the rows themselves, which is why whole dictionaries
    /// are saved and loaded.
    /// </summary>
    static Dictionary<int, dSkillActive> dicSkillActive;
    static Dictionary<int, dSkillPassive> dicSkillPassive;
    static Dictionary<int, dCosCloth> dicCosCloth;
    static Dictionary<int, dCosClothSet> dicCosClothSet;
    /// <summary>
    /// Outer key is (int)ePartsType. Each inner dictionary is keyed by gear id from 1 to
    /// Const.gearPerPart, as NewItems builds it.
    /// </summary>
    static Dictionary<int, Dictionary<int, nPlayItem>> dicGearEquip;
    static Dictionary<int, nPlayItem> dicGearTreasure;
    static Dictionary<int, nPlayItem> dicPet;
    /// <summary>
    /// Keyed 1..N, where N is the number of rows in the ProfileTitle or ProfileIcon table.
    /// CheckProfile looks row ids up here directly.
    /// </summary>
    static Dictionary<int, nPlayItem> sysProfileTitle;
    static Dictionary<int, nPlayItem> sysProfileIcon;
    static Dictionary<int, dCharStat> dicCharStat;
    static Dictionary<int, dCharStat> dicCharLvPoint;
    static Dictionary<int, nPlayGuardian> dicPlayGuardian;
    // Owned gear counts by grade D..SR; armor and accessories by part (cape/hat/shoes, ear/neck/ring).
    static int[] arrHaveWeapon = new int[7];
    /// <summary>
    /// Filled by AddGear, where the row is the part's position within armor or accessories and the
    /// column is rarity - 1. All three arrays are saved together under "haveGears".
    /// </summary>
    static int[,] arrHaveArmor = new int[3, 7];
    static int[,] arrHaveAcc = new int[3, 7];
    static int iEventQuestDays;

    /// <summary>
    /// Update-notice state: SetUpdateNoticeInfo writes it and isUpdateNotice reads it.
    /// </summary>
    static int iMailCount;
    static bool bUpdateNotice;
    static DateTime dtUpdateStart;
    static string strUpdateMsg;
    static dNotice[] arrNotices;

    /// <summary>
    /// Running InitPlayData first gives every field a value before any other member is used.
    /// LoadData relies on this, because it uses the current values as fallbacks.
    /// </summary>
    static DataHandler()
    {
        InitPlayData();
    }

    public static void InitPlayData()
    {
        // Also resets everything, so calling it again later starts a fresh player. Const and the
        // table rows it reads come from the shared table cache.
        PlayData = new nPlayUser();
        PlayData.skillPresets = NewPresets(Const.presetCount, Const.skillSlotCount);
        PlayData.petPresets = NewPresets(Const.presetCount, Const.petSlotCount);
        Goods = new nPlayCurrency();
        PlayCostume = new nPlayCostume();
        // Every awakening slot of every preset starts unlocked, and every extra starts at -1,
        // meaning empty.
        AwakenSlot = new nAwakenSlot { extras = NewPresets(Const.presetCount, Const.awakenSlotCount), awakenUnlock = new bool[Const.presetCount][] };
        for (int i = 0; i < Const.presetCount; i++)
            AwakenSlot.awakenUnlock[i] = Enumerable.Repeat(true, Const.awakenSlotCount).ToArray();
        pvpPlay = new nPlayPvp();
        PlayerDailyRecord = new nPlayRecord();
        PlayerTotalRecord = new nPlayRecord();
        playQuestRepeat = new List<nPlayQuest>();
        foreach (dMission quest in LoadRows<dMission>("RepeatQuest"))
            playQuestRepeat.Add(new nPlayQuest { id = quest.id });
        PlayDgAwaken = new nPlayDungeon();
        PlayDgGold = new nPlayDungeon();
        PlayDgReinStone = new nPlayDungeon();
        PlayDgAwakenStone = new nPlayDungeon();
        PlayDgPet = new nPlayDungeon();
        PlayBuff = new nPlayBuff();
        PlayBox = new nPlayBox();
        playEventRoulette = new nPlayEvent();
        playEventRaise = new nPlayEvent();
        playEventTrade = new nPlayEvent();

        dicSkillActive = new Dictionary<int, dSkillActive>();
        foreach (dSkillActive sk in LoadRows<dSkillActive>("SkillActive"))
            dicSkillActive[sk.id] = sk;
        dicSkillPassive = new Dictionary<int, dSkillPassive>();
        foreach (dSkillPassive sk in LoadRows<dSkillPassive>("SkillPassive"))
            dicSkillPassive[sk.id] = sk;
        dicCosCloth = new Dictionary<int, dCosCloth>();
        foreach (dCosCloth cos in LoadRows<dCosCloth>("CosCloth"))
            dicCosCloth[cos.id] = cos;
        dicCosClothSet = new Dictionary<int, dCosClothSet>();
        foreach (dCosClothSet set in LoadRows<dCosClothSet>("CosClothSet"))
            dicCosClothSet[set.id] = set;
        dicGearEquip = new Dictionary<int, Dictionary<int, nPlayItem>>();
        // One set of gear items is created for each value of ePartsType, so adding an enum value
        // adds a part here automatically.
        foreach (ePartsType part in Enum.GetValues(typeof(ePartsType)))
            dicGearEquip[(int)part] = NewItems(Const.gearPerPart);
        dicGearTreasure = NewItems(Const.treasureCount);
        dicPet = NewItems(Const.petCount);
        sysProfileTitle = NewItems(LoadRows<dProfile>("ProfileTitle").Length);
        sysProfileIcon = NewItems(LoadRows<dProfile>("ProfileIcon").Length);
        // Three character stats and three level-point stats are created, keyed 1..3, all starting
        // at level 1.
        dicCharStat = NewStats(3);
        dicCharLvPoint = NewStats(3);
        dicPlayGuardian = new Dictionary<int, nPlayGuardian>();
        arrHaveWeapon = new int[7];
        arrHaveArmor = new int[3, 7];
        arrHaveAcc = new int[3, 7];
        arrNotices = new dNotice[0];
        IsNeedDataSave = false;
    }

    /// <summary>
    /// Returns count arrays of slots entries each, all -1. Readers such as SetPetStats and
    /// SetAwakenStats treat a negative id as an empty slot and skip it.
    /// </summary>
    static int[][] NewPresets(int count, int slots)
    {
        int[][] presets = new int[count][];
        for (int i = 0; i < count; i++)
        {
            presets[i] = new int[slots];
            for (int j = 0; j < slots; j++)
                presets[i][j] = -1;
        }
        return presets;
    }

    static Dictionary<int, nPlayItem> NewItems(int count)
    {
        // Keys and ids run 1..count, with have false and the default level. A count of 0 gives an
        // empty dictionary.
        var dic = new Dictionary<int, nPlayItem>();
        for (int i = 1; i <= count; i++)
            dic[i] = new nPlayItem { id = i };
        return dic;
    }

    static Dictionary<int, dCharStat> NewStats(int count)
    {
        var dic = new Dictionary<int, dCharStat>();
        for (int i = 1; i <= count; i++)
            dic[i] = new dCharStat { id = i, level = 1 };
        return dic;
    }

    #region Save and load

    /// <summary>
    /// Takes the user the server keeps: what user/save sent last, or a new user's first data.
    /// </summary>
    public static void SetUserData(nSaveData data)
    {
        // Only the parts the server sent replace the local ones; a null part keeps its current
        // value. Presets missing from the server's user are rebuilt as empty, because SetPetStats
        // indexes petPresets[usePreset] with no null check.
        if (data.playUser != null)
        {
            PlayData = data.playUser;
            if (PlayData.skillPresets == null)
                PlayData.skillPresets = NewPresets(Const.presetCount, Const.skillSlotCount);
            if (PlayData.petPresets == null)
                PlayData.petPresets = NewPresets(Const.presetCount, Const.petSlotCount);
        }
        if (data.playCurrency != null)
            Goods = data.playCurrency;
        if (data.playBox != null)
            PlayBox = data.playBox;
        if (data.playRecordDaily != null)
            PlayerDailyRecord = data.playRecordDaily;
        if (data.playRecordTotal != null)
            PlayerTotalRecord = data.playRecordTotal;
        if (data.playEventRoulette != null)
            playEventRoulette = data.playEventRoulette;
        if (data.playEventRaise != null)
            playEventRaise = data.playEventRaise;
        if (data.playEventTrade != null)
            playEventTrade = data.playEventTrade;
    }

    public static void SaveData()
    {
        // The keys and types here must match LoadData exactly. Most parts share the ES3_PlayDatas
        // file, while goods, box, records, awakening, titles, icons and buffs each go to their own
        // file.
        ES3.Save("playUser", PlayData, Global.ES3_PlayDatas);
        ES3.Save("costume", PlayCostume, Global.ES3_PlayDatas);
        ES3.Save("skills", dicSkillActive, Global.ES3_PlayDatas);
        ES3.Save("skillPassives", dicSkillPassive, Global.ES3_PlayDatas);
        ES3.Save("gears", dicGearEquip, Global.ES3_PlayDatas);
        ES3.Save("treasures", dicGearTreasure, Global.ES3_PlayDatas);
        ES3.Save("pets", dicPet, Global.ES3_PlayDatas);
        // The three arrays are packed in the order weapon, armor, accessories. LoadData unpacks
        // them by index 0, 1 and 2.
        ES3.Save("haveGears", new object[] { arrHaveWeapon, arrHaveArmor, arrHaveAcc }, Global.ES3_PlayDatas);
        ES3.Save("cloths", dicCosCloth, Global.ES3_PlayDatas);
        ES3.Save("charStats", dicCharStat, Global.ES3_PlayDatas);
        ES3.Save("charLvPoints", dicCharLvPoint, Global.ES3_PlayDatas);
        ES3.Save("guardians", dicPlayGuardian, Global.ES3_PlayDatas);
        // The array order is Awaken, Gold, ReinStone, AwakenStone, Pet, which LoadData reads back
        // by index 0..4. Reordering either side swaps the dungeons' data.
        ES3.Save("dungeons", new[] { PlayDgAwaken, PlayDgGold, PlayDgReinStone, PlayDgAwakenStone, PlayDgPet }, Global.ES3_PlayDatas);
        ES3.Save("pvp", pvpPlay, Global.ES3_PlayDatas);
        ES3.Save("quests", playQuestRepeat, Global.ES3_PlayDatas);
        ES3.Save("goods", Goods, Global.ES3_PlayGoods);
        ES3.Save("box", PlayBox, Global.ES3_PlayBox);
        ES3.Save("daily", PlayerDailyRecord, Global.ES3_PlayRecord);
        ES3.Save("total", PlayerTotalRecord, Global.ES3_PlayRecord);
        ES3.Save("awakenSlot", AwakenSlot, Global.ES3_CharAwaken);
        ES3.Save("titles", sysProfileTitle, Global.ES3_PlayTitle);
        ES3.Save("icons", sysProfileIcon, Global.ES3_PlayIcon);
        ES3.Save("adBuff", PlayBuff, Global.ES3_AdBuff);
        ES3.Save(Global.ES3_EventRoulette, playEventRoulette, Global.ES3_PlayDatas);
        ES3.Save(Global.ES3_EventRaise, playEventRaise, Global.ES3_PlayDatas);
        ES3.Save(Global.ES3_EventTrade, playEventTrade, Global.ES3_PlayDatas);
    }

    /// <summary>
    /// Reads back what SaveData wrote; a part never saved keeps its new-player value.
    /// </summary>
    public static void LoadData()
    {
        // Each Load passes the field's current value as the default, so a key that was never saved
        // leaves the InitPlayData or SetUserData value in place.
        PlayData = ES3.Load("playUser", Global.ES3_PlayDatas, PlayData);
        PlayCostume = ES3.Load("costume", Global.ES3_PlayDatas, PlayCostume);
        dicSkillActive = ES3.Load("skills", Global.ES3_PlayDatas, dicSkillActive);
        dicSkillPassive = ES3.Load("skillPassives", Global.ES3_PlayDatas, dicSkillPassive);
        dicGearEquip = ES3.Load("gears", Global.ES3_PlayDatas, dicGearEquip);
        dicGearTreasure = ES3.Load("treasures", Global.ES3_PlayDatas, dicGearTreasure);
        dicPet = ES3.Load("pets", Global.ES3_PlayDatas, dicPet);
        // The packed arrays and the dungeon array are loaded with a null default and unpacked only
        // when present. This keeps the individual fields' defaults when nothing was saved.
        object[] haves = ES3.Load<object[]>("haveGears", Global.ES3_PlayDatas, null);
        if (haves != null)
        {
            arrHaveWeapon = (int[])haves[0];
            arrHaveArmor = (int[,])haves[1];
            arrHaveAcc = (int[,])haves[2];
        }
        dicCosCloth = ES3.Load("cloths", Global.ES3_PlayDatas, dicCosCloth);
        dicCharStat = ES3.Load("charStats", Global.ES3_PlayDatas, dicCharStat);
        dicCharLvPoint = ES3.Load("charLvPoints", Global.ES3_PlayDatas, dicCharLvPoint);
        dicPlayGuardian = ES3.Load("guardians", Global.ES3_PlayDatas, dicPlayGuardian);
        nPlayDungeon[] dungeons = ES3.Load<nPlayDungeon[]>("dungeons", Global.ES3_PlayDatas, null);
        if (dungeons != null)
        {
            PlayDgAwaken = dungeons[0];
            PlayDgGold = dungeons[1];
            PlayDgReinStone = dungeons[2];
            PlayDgAwakenStone = dungeons[3];
            PlayDgPet = dungeons[4];
        }
        pvpPlay = ES3.Load("pvp", Global.ES3_PlayDatas, pvpPlay);
        playQuestRepeat = ES3.Load("quests", Global.ES3_PlayDatas, playQuestRepeat);
        Goods = ES3.Load("goods", Global.ES3_PlayGoods, Goods);
        PlayBox = ES3.Load("box", Global.ES3_PlayBox, PlayBox);
        PlayerDailyRecord = ES3.Load("daily", Global.ES3_PlayRecord, PlayerDailyRecord);
        PlayerTotalRecord = ES3.Load("total", Global.ES3_PlayRecord, PlayerTotalRecord);
        AwakenSlot = ES3.Load("awakenSlot", Global.ES3_CharAwaken, AwakenSlot);
        sysProfileTitle = ES3.Load("titles", Global.ES3_PlayTitle, sysProfileTitle);
        sysProfileIcon = ES3.Load("icons", Global.ES3_PlayIcon, sysProfileIcon);
        PlayBuff = ES3.Load("adBuff", Global.ES3_AdBuff, PlayBuff);
        playEventRoulette = ES3.Load(Global.ES3_EventRoulette, Global.ES3_PlayDatas, playEventRoulette);
        playEventRaise = ES3.Load(Global.ES3_EventRaise, Global.ES3_PlayDatas, playEventRaise);
        playEventTrade = ES3.Load(Global.ES3_EventTrade, Global.ES3_PlayDatas, playEventTrade);
    }

    public static void OnSaveDataServer()
    {
        // Stamps the save time and clears the dirty flag. Call it only once the server has taken
        // the data.
        PlayData.saveDate = TimeUtils.Now();
        IsNeedDataSave = false;
    }

    public static nPlayBox GetBoxPlayDatas() { return PlayBox; }
    public static nPlayRecord GetDailyRecord() { return PlayerDailyRecord; }
    public static nPlayRecord GetTotalRecord() { return PlayerTotalRecord; }
    public static nPlayEvent GetPlayEventRoulette() { return playEventRoulette; }
    public static nPlayEvent GetPlayEventRaise() { return playEventRaise; }
    public static nPlayEvent GetPlayEventTrade() { return playEventTrade; }

    public static void SetMailCount(int count) { iMailCount = count; }
    public static int GetMailCount() { return iMailCount; }

    #endregion

    #region Records and goods

    public static void AddRecord(eCondition cond, int add)
    {
        // Each counter is added to both the daily and the total record. For example,
        // AddRecord(MonsterCnt, 5) adds 5 to monsterKill in each. A condition not listed changes
        // neither record, but the dirty flag is still set.
        foreach (nPlayRecord rec in new[] { PlayerDailyRecord, PlayerTotalRecord })
        {
            switch (cond)
            {
                case eCondition.PlayTimeM: rec.playTime += add; break;
                case eCondition.PlayAtttend: rec.attendCnt += add; break;
                case eCondition.MonsterCnt: rec.monsterKill += add; break;
                case eCondition.StageClear: rec.stageClear += add; break;
                case eCondition.GachaWeapon: rec.gachaWeaponCnt += add; break;
                case eCondition.GachaArmor: rec.gachaArmorCnt += add; break;
                case eCondition.GachaAcc: rec.gachaAccCnt += add; break;
                case eCondition.GachaTreasure: rec.gachaTreasureCnt += add; break;
                case eCondition.EquipComposeWeapon: rec.composeWeaponCnt += add; break;
                case eCondition.EquipComposeArmor: rec.composeArmorCnt += add; break;
                case eCondition.EquipComposeAcc: rec.composeAccCnt += add; break;
                case eCondition.PetspiritCompose: rec.composePetSpirit += add; break;
                case eCondition.EnhanceGear: rec.enhanceCnt += add; break;
                case eCondition.RenameCnt: rec.renameCnt += add; break;
                case eCondition.DailyQuestClear: rec.clearDailyQuest += add; break;
            }
        }
        // Missions count in the total record only: missionLv is the current mission's id.
        if (cond == eCondition.MissionClearLv)
            PlayerTotalRecord.missionLv += add;
        IsNeedDataSave = true;
    }

    public static void ResetDailyRecord()
    {
        // A new record object is created rather than the old one being cleared, so a reference
        // taken earlier through GetDailyRecord keeps the old counts.
        PlayerDailyRecord = new nPlayRecord();
    }

    public static BigInteger GetGoods(int id)
    {
        // An id the player has never held reads as zero rather than throwing.
        return Goods.goods.TryGetValue(id, out BigInteger v) ? v : BigInteger.Zero;
    }

    /// <summary>
    /// Adds goods to the player. Currencies come from svgoods when the server sent its own count
    /// (a reply's currency), and are added to the player's count when svgoods is the player's own.
    /// </summary>
    public static void AddGoods(nGoods[] goods, nPlayCurrency svgoods, bool bsave)
    {
        // Goods entries are applied in array order, and goods of a type not listed are ignored.
        // The dirty flag is set even when goods is empty.
        foreach (nGoods g in goods)
        {
            switch (g.propertyType)
            {
                case (int)eItemType.Credit:
                case (int)eItemType.Cash:
                case (int)eItemType.TicketEnhance:
                    // svgoods != Goods compares references, so passing the player's own Goods
                    // always takes the adding branch. For example, with 100 credits held and
                    // propertyCount 50: svgoods null gives 150, while a server copy that holds 170
                    // gives 170.
                    if (svgoods != null && svgoods != Goods && svgoods.goods.ContainsKey(g.propertyId))
                        Goods.goods[g.propertyId] = svgoods.goods[g.propertyId];
                    else
                        Goods.goods[g.propertyId] = GetGoods(g.propertyId) + g.propertyCount;
                    break;
                case (int)eItemType.Pet:
                    // Pets and costumes only become owned; the count is ignored, and an id that is
                    // not in the dictionary changes nothing.
                    if (dicPet.TryGetValue(g.propertyId, out nPlayItem pet))
                        pet.have = true;
                    break;
                case (int)eItemType.Chest:
                    // When the box id is new, TryGetValue leaves cnt at 0, so the count starts
                    // from propertyCount. The count is cast from the goods count to int.
                    PlayBox.boxes.TryGetValue(g.propertyId, out int cnt);
                    PlayBox.boxes[g.propertyId] = cnt + (int)g.propertyCount;
                    break;
                case (int)eItemType.CostumeSkin:
                    if (dicCosCloth.TryGetValue(g.propertyId, out dCosCloth cloth))
                        cloth.have = true;
                    break;
                case (int)eItemType.Weapon:
                case (int)eItemType.Armor:
                case (int)eItemType.Bag:
                case (int)eItemType.Shoes:
                case (int)eItemType.Artifact:
                case (int)eItemType.Pendant:
                case (int)eItemType.Ring:
                    AddGear(g.propertyType, g.propertyId, (int)g.propertyCount);
                    break;
            }
        }
        IsNeedDataSave = true;
        // With bsave, everything is also written to the local ES3 files straight away.
        if (bsave)
            SaveData();
    }

    /// <summary>
    /// Gear goods by part: weapon; armor as cape, bag as hat, shoes; artifact as earring, pendant
    /// as necklace, ring. The owned counts go by the gear's rarity (D to SR).
    /// </summary>
    static void AddGear(int itype, int id, int cnt)
    {
        // parts and codes are parallel arrays, and the gear's position in parts selects its
        // dictionary in dicGearEquip. Callers pass only these seven types, as AddGoods does.
        int[] parts = { (int)eItemType.Weapon, (int)eItemType.Armor, (int)eItemType.Bag, (int)eItemType.Shoes, (int)eItemType.Artifact, (int)eItemType.Pendant, (int)eItemType.Ring };
        int[] codes = { 201, 211, 212, 213, 221, 222, 223 };
        int ipart = Array.IndexOf(parts, itype);
        if (dicGearEquip[codes[ipart]].TryGetValue(id, out nPlayItem gear))
            gear.have = true;
        // The owned flag is set before the table check. A gear with no row in the Gear table is
        // therefore marked owned but not counted by rarity.
        dGear row = GetGearEquip(itype, id);
        if (row == null)
            return;
        // Position 0 is the weapon, positions 1-3 are armor rows 0-2, and positions 4-6 are
        // accessory rows 0-2. A Ring of rarity 5 adds cnt to arrHaveAcc[2, 4].
        if (ipart == 0)
            arrHaveWeapon[row.rarity - 1] += cnt;
        else if (ipart <= 3)
            arrHaveArmor[ipart - 1, row.rarity - 1] += cnt;
        else
            arrHaveAcc[ipart - 4, row.rarity - 1] += cnt;
    }

    #endregion

    #region Player-state look-ups used by the achievement checks

    /// <summary>
    /// The highest stage reached; a stage counts as cleared once the player is past it.
    /// </summary>
    public static int GetMaxStage()
    {
        // Stages are coded as area * 100 + stage, so the larger code is the further stage.
        // GoToStage keeps clearStage at or above curStage.
        return Math.Max(PlayData.clearStage, PlayData.curStage);
    }

    /// <summary>
    /// [0] is the sum of the owned gear's levels above 1 for that part.
    /// </summary>
    static int[] GetGearTotalLevels(int partsType)
    {
        // Unowned gear is skipped. Each owned gear at level 1 adds 0, so three owned gears at
        // levels 1, 4 and 6 give 0 + 3 + 5 = 8.
        int total = 0;
        foreach (nPlayItem item in dicGearEquip[partsType].Values)
            if (item.have)
                total += item.level - 1;
        return new[] { total };
    }

    public static dCharStat GetCharStat(int key) { return dicCharStat[key]; }
    public static Dictionary<int, dCharStat> GetCharLvPoints() { return dicCharLvPoint; }
    public static dCharStat GetCharLvPoint(int key) { return dicCharLvPoint[key]; }

    /// <summary>
    /// [Property] is the sum of the active and passive skills' levels above 1.
    /// </summary>
    static int[] GetSkillTotalLevels()
    {
        // Every active and passive skill is counted, owned or not; a skill at level 1 adds 0.
        int total = 0;
        foreach (dSkillActive sk in dicSkillActive.Values)
            total += sk.level - 1;
        foreach (dSkillPassive sk in dicSkillPassive.Values)
            total += sk.level - 1;
        return new[] { total };
    }

    public static dCosCloth GetCosCloth(int id) { return dicCosCloth[id]; }

    public static bool IsHaveClothSet(int id)
    {
        // An unknown set id is false. A set whose clothes are all owned is true, and so is a set
        // with no clothes listed.
        if (!dicCosClothSet.TryGetValue(id, out dCosClothSet set))
            return false;
        foreach (int cloth in set.clothIds)
            if (!dicCosCloth.TryGetValue(cloth, out dCosCloth c) || !c.have)
                return false;
        return true;
    }

    /// <summary>
    /// Days in a row on which every daily quest was cleared, counting today when clearallday is 1.
    /// </summary>
    static int GetPlayEventQuestDayClearCount(int clearallday)
    {
        // clearallday is expected to be 0 or 1 and is added as given.
        return iEventQuestDays + clearallday;
    }

    #endregion

    #region Stage, skills, guardians and awakening

    public static void GoToStage(int area, int stage)
    {
        // For example, area 3 stage 7 gives 307. The stage number must stay below 100, or the code
        // would spill into the next area; GetArea splits the code back with stage / 100.
        PlayData.curStage = area * 100 + stage;
        PlayData.clearStage = Math.Max(PlayData.clearStage, PlayData.curStage);
        PlayData.Save();
    }

    public static void ChangeSkillPreset(int index)
    {
        PlayData.usePreset = index;
    }

    public static Dictionary<int, nPlayGuardian> GetPlayGuardians() { return dicPlayGuardian; }
    public static nPlayGuardian GetPlayGuardian(int id) { return dicPlayGuardian.TryGetValue(id, out nPlayGuardian g) ? g : null; }

    public static nAwakenSlot GetServerAwakenSlots() { return AwakenSlot; }

    #endregion

    #region Notices and the update notice

    public static dNotice[] GetNotices() { return arrNotices; }
    public static dNotice GetNotice(int index)
    {
        // An index outside the array, or no array at all, returns null instead of throwing.
        return arrNotices != null && index >= 0 && index < arrNotices.Length ? arrNotices[index] : null;
    }
    public static void LoadNotice(dNotice[] notices)
    {
        arrNotices = notices;
        // The list is kept in memory and also written to the ES3_Notice file.
        ES3.Save("notices", notices, Global.ES3_Notice);
    }

    public static void SetUpdateNoticeInfo(bool isnotice, DateTime startat, string msg)
    {
        bUpdateNotice = isnotice;
        dtUpdateStart = startat;
        strUpdateMsg = msg;
    }

    /// <summary>
    /// While an update is announced, the server is asked every minute; a toast shows its message.
    /// </summary>
    public static bool isUpdateNotice()
    {
        // Each call with a notice pending sets the alert and opens the toast again. The message is
        // a format string filled with the days and hours left until dtUpdateStart, and a null
        // message formats as empty.
        if (bUpdateNotice)
        {
            SingleMgr.ChangeAlartTrue();
            SingleMgr.OpenToast(FormatString.StringFormat(strUpdateMsg ?? "", FormatString.TextLeftTimeDH(dtUpdateStart)));
        }
        else
        {
            SingleMgr.ChangeAlartFalse();
        }
        return bUpdateNotice;
    }

    #endregion

    #region Daily resets and achievements

    /// <summary>
    /// At the daily reset the day's record starts again and the pass's day claim opens; true when
    /// the pass was claimed, so its screen must reset.
    /// </summary>
    public static bool ResetPass()
    {
        // The claim flag is read before ResetPassClaim runs, so the returned value is the state
        // from before the reset.
        ResetDailyRecord();
        bool bclaimed = PlayContent.passClaimed;
        ResetPassClaim();
        IsNeedDataSave = true;
        return bclaimed;
    }

    public static void ResetShop()
    {
        // Clears the day's purchase counts and keeps the rest of the box data.
        PlayBox.buyToday.Clear();
        IsNeedDataSave = true;
    }

    /// <summary>
    /// Profile titles and icons whose condition is met become owned.
    /// </summary>
    public static void CheckAllAchivement()
    {
        // Both tables are passed in the same row order as the ones InitPlayData used to size the
        // owned dictionaries.
        CheckProfile(sysProfileTitle, LoadRows<dProfile>("ProfileTitle"), eContentType.Title);
        CheckProfile(sysProfileIcon, LoadRows<dProfile>("ProfileIcon"), eContentType.Icon);
    }

    static void CheckProfile(Dictionary<int, nPlayItem> owned, dMission[] rows, eContentType type)
    {
        foreach (dMission row in rows)
        {
            // Items already owned are skipped, so ownership is never taken back here and met
            // conditions are not checked again.
            if (owned[row.id].have)
                continue;
            // A result above 0 means the condition is met. Only then is the item marked owned and
            // the save flag set.
            if (isClearAchievements(new nAchivement(type, row.condType, row.condValue, row.id)) > 0)
            {
                owned[row.id].have = true;
                IsNeedDataSave = true;
            }
        }
    }

    #endregion
}

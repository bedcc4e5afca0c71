/*
 * Holds the shared data shapes of the game: enums whose values other code counts on, table rows
 * read from data files, the player's saved state, rewards, and request and reply shapes. Most
 * classes are plain serializable fields. A few save themselves with ES3 under a fixed key, pick
 * text by language, or build themselves from other rows. Several enums are used by their order or
 * value in arithmetic elsewhere, so members must not be reordered or renumbered without checking
 * those uses.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace IVDataFormat
{
    /// <summary>
    /// Size class of a monster or an object; it picks the height of its HP bar.
    /// </summary>
    public enum eMonsterType
    {
        SmalllMonster,
        MediumMonster,
        BigMonster,
        SmallObject,
        MediumObject,
        BigObject
    }

    /// <summary>
    /// The goal types that missions, titles and icons test against the count in condValue, as
    /// dMission and nAchivement pair them.
    /// </summary>
    public enum eCondition
    {
        StageClear,
        PlayerLv,
        PlayerAwaken,
        PlayTimeM,
        PlayTimeH,
        PlayAtttend,
        MonsterCnt,
        EliteCnt,
        BossCnt,
        GachaAll,
        GachaWeapon,
        GachaArmor,
        GachaAcc,
        GachaTreasure,
        GachaWeaponLv,
        GachaArmorLv,
        GachaAccLv,
        EquipLvAll,
        EquipLvWeapon,
        EquipLvArmor,
        EquipLvAcc,
        EquipLvTreasure,
        EnhanceGoldAll,
        EnhanceGoldAtk,
        EnhanceGoldHp,
        EnhanceGoldAtkCount,
        EnhanceGoldHpCount,
        EnhancePointAll,
        EnhancePointAtk,
        EnhancePointHp,
        SkillEquip,
        SkillLvAll,
        SkillLvActive,
        SkillLvPassive,
        ChangeAbility,
        CosHave,
        CosCnt,
        CosSetHave,
        CosSetCnt,
        EquipHaveAll,
        EquipHaveWeaponAll,
        EquipHaveArmorAll,
        EquipHaveAccAll,
        EquipHaveD,
        EquipHaveC,
        EquipHaveB,
        EquipHaveA,
        EquipHaveS,
        EquipHaveSS,
        EquipHaveSR,
        EquipHaveWeaponD,
        EquipHaveWeaponC,
        EquipHaveWeaponB,
        EquipHaveWeaponA,
        EquipHaveWeaponS,
        EquipHaveWeaponSS,
        EquipHaveWeaponSR,
        EquipHaveArmorD,
        EquipHaveArmorC,
        EquipHaveArmorB,
        EquipHaveArmorA,
        EquipHaveArmorS,
        EquipHaveArmorSS,
        EquipHaveArmorSR,
        EquipHaveAccD,
        EquipHaveAccC,
        EquipHaveAccB,
        EquipHaveAccA,
        EquipHaveAccS,
        EquipHaveAccSS,
        EquipHaveAccSR,
        EquipHaveWeaponNOne,
        EquipHaveWeaponROne,
        EquipHaveWeaponEOne,
        EquipHaveWeaponUOne,
        EquipHaveWeaponLOne,
        EquipHaveWeaponHOne,
        EquipHaveWeaponMOne,
        EquipHaveEarNOne,
        EquipHaveEarROne,
        EquipHaveEarEOne,
        EquipHaveEarUOne,
        EquipHaveEarLOne,
        EquipHaveEarHOne,
        EquipHaveEarMOne,
        /// <summary>
        /// The dungeon conditions come in sets: one for all dungeons, then one each for gold,
        /// enhance, awaken and pet.
        /// </summary>
        DgTryAll,
        DgTryGold,
        DgTryEnhance,
        DgTryAwaken,
        DgTryPet,
        DgClearAll,
        DgClearGold,
        DgClearEnhance,
        DgClearAwaken,
        DgClearPet,
        DgStageGold,
        DgStageEnhance,
        DgStageAwaken,
        DgStagePet,
        EquipComposeAll,
        EquipComposeWeapon,
        EquipComposeArmor,
        EquipComposeAcc,
        EquipWeapon,
        EquipArmorCape,
        EquipArmorHat,
        EquipArmorShoes,
        EquipAccEar,
        EquipAccNeck,
        EquipAccRing,
        EnhanceGear,
        EnhanceWeapon,
        EnhanceArmor,
        EnhanceArmorCape,
        EnhanceArmorHat,
        EnhanceArmorShoes,
        EnhanceAcc,
        EnhanceAccEar,
        EnhanceAccNeck,
        EnhanceAccRing,
        EnhanceTreasure,
        PetEnhance,
        PetHave,
        PetspiritCompose,
        DailyQuestClear,
        DailyQuestClearTotal,
        EquipIcon,
        EquipTitle,
        UseDia,
        AutoBattle,
        RenameCnt,
        ActivateADbuff,
        ActivateADbuffAtk,
        ActivateADbuffExp,
        ActivateADbuffGold,
        ADbuffAtkLv,
        ADbuffExpLv,
        ADbuffGoldLv,
        EventQuestDayClear,
        MissionClearLv,
        Etc
    }

    /// <summary>
    /// A stat or effect. None (also spelled none) is an empty line.
    /// </summary>
    public enum eEffectType
    {
        /// <summary>
        /// Zero is the empty line, so a default-initialized effect is None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Because both names share 0, a switch cannot list both as case labels.
        /// </summary>
        none = None,
        /// <summary>
        /// Values count up from 1 in declaration order, so inserting a member renumbers every
        /// member after it.
        /// </summary>
        AtkBase,
        HpBase,
        AtkBuff,
        HpBuff,
        AtkAble,
        HpAble,
        AtkWill,
        HpWill,
        CrtDam,
        CrtRate,
        Mov,
        Spd,
        Pierce,
        SkillDamage,
        SkillCool,
        HealPerSec,
        GoldDropRate,
        ExpDropRate,
        ChestDropRate,
        PetBoxDropRate,
        DgGoldBonus,
        DgReinStoneBonus,
        DgPetBonus,
        DgAwakneStoneBonus,
        EnemyAtk,
        EnemyHp
    }

    public enum eContentType
    {
        DailyQuest,
        RepeatQuest,
        QuestMission,
        Title,
        Icon
    }

    /// <summary>
    /// Equipment slots, by their table codes.
    /// </summary>
    public enum ePartsType
    {
        /// <summary>
        /// The tens digit splits the groups: 20x is the weapon, 21x armor and 22x accessories.
        /// </summary>
        Weapon = 201,
        Armor_Cape = 211,
        Armor_Hat = 212,
        Armor_Shoes = 213,
        Acc_Earring = 221,
        Acc_Necklace = 222,
        Acc_Ring = 223
    }

    public enum eEventMoveType
    {
        None,
        /// <summary>
        /// EnhanceMgr takes the tab as the member minus EnhnaceGold, so these three must stay
        /// together and in this order.
        /// </summary>
        EnhnaceGold,
        EnhancePoint,
        EnhanceAwakne,
        /// <summary>
        /// GachaMgr takes the tab as the member minus SummonWeapon, so the four summon members must
        /// stay consecutive.
        /// </summary>
        SummonWeapon,
        SummonArmor,
        SummonAcc,
        SummonTreasure,
        BagWeapon,
        BagArmorCape,
        BagArmorHat,
        BagArmorShoes,
        BagAccEar,
        BagAccNeck,
        BagAccRing,
        BagConsume,
        BagTreasure,
        BagTreasureR,
        skillActive,
        skillPassive,
        pet,
        petSprit,
        /// <summary>
        /// DungeonMgr maps DgStone, DgAwaken and DgPet by name, not by value, and sends every other
        /// type to the gold dungeon.
        /// </summary>
        DgGold,
        DgStone,
        DgAwaken,
        DgPet,
        ProfileIcon,
        ProfileTitleBattle,
        ProfileTitleEquip,
        ProfileTitleSummon,
        ProfileTitleDungeon,
        ProfileTitleEtc,
        AdBuff,
        Attend,
        SettingSys,
        SettingId,
        Exchange,
        Roulette,
        Raise,
        Attend10,
        Attend7
    }

    [System.Flags]
    public enum fRangeRarity
    {
        /// <summary>
        /// Each bit stands for one rarity, so ranges combine with |. By value, the bit is 1
        /// &lt;&lt; (eRarity - 1): Epic, 3 in eRarity, gives 4.
        /// </summary>
        None = 0,
        Normal = 1,
        Rare = 2,
        Epic = 4,
        Unique = 8,
        Hero = 16,
        Legend = 32,
        Myth = 64
    }

    public enum eRarity
    {
        /// <summary>
        /// EnhanceMgr sizes its auto-stop toggles by the member count, 8, and indexes them by
        /// value, so rarity numbers in the data must stay within 0 to 7.
        /// </summary>
        None,
        Normal,
        Rare,
        Epic,
        Unique,
        Hero,
        Legend,
        Mystic
    }

    /// <summary>
    /// Kind of goods, the propertyType and rewardType of goods and rewards.
    /// </summary>
    public enum eItemType
    {
        /// <summary>
        /// Numbering starts at 1, so 0 matches no kind.
        /// </summary>
        Credit = 1,
        Cash,
        TicketEnhance,
        Weapon,
        Armor,
        Shoes,
        Bag,
        Ring,
        Pendant,
        Artifact,
        Pet,
        PetSpirit,
        Skill,
        Spell,
        PetExpri,
        PetExpNormal,
        PetExpSpecial,
        CostumeSkin,
        CostumEye,
        Chest
    }

    public enum ePlayerPower
    {
        /// <summary>
        /// Numbered from 1, leaving 0 unused.
        /// </summary>
        Atk = 1,
        Hp = 2,
        Def = 3
    }

    public enum eSkillType
    {
        Property = 0
    }

    /// <summary>
    /// Index of the ad buff timers.
    /// </summary>
    public enum eBattleBuffKind
    {
        /// <summary>
        /// The values index nPlayBuff.adTimer, which has three entries.
        /// </summary>
        ATK = 0,
        EXP = 1,
        GOLD = 2
    }

    public enum eSkillDebuff
    {
        /// <summary>
        /// None is 0, the default for a skill row that sets no debuff.
        /// </summary>
        None,
        DamageSec
    }

    /// <summary>
    /// Background effect; a name other than None is the resource bgefc/name.
    /// </summary>
    public enum eBgEffect
    {
        None
    }

    [System.Flags]
    public enum fDays
    {
        /// <summary>
        /// Each day's bit is 1 &lt;&lt; (int)System.DayOfWeek, since DayOfWeek numbers Sunday 0 to
        /// Saturday 6; Monday and Friday together give 34.
        /// </summary>
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    // ---- Tables (rows read from the data files under Resources/Data) ----

    [Serializable]
    public class dConst
    {
        /// <summary>100% on the 1,000,000 rate scale.</summary>
        public static readonly BigInteger RateMaxBi = new BigInteger(1000000);

        public int stageTimeout;
        public int stageMax;
        public int presetCount;
        public int skillSlotCount;
        public int petSlotCount;
        /// <summary>
        /// EnhanceMgr builds one awakening view per slot from this count.
        /// </summary>
        public int awakenSlotCount;
        public int gearPerPart;
        public int treasureCount;
        public int petCount;
        /// <summary>Skill damage per skill level above 1, on the 1,000,000 scale.</summary>
        public int skillLvDamage;
    }

    [Serializable]
    public class dArea
    {
        public int id;
        public int bgId;
    }

    [Serializable]
    public class dBg
    {
        public int id;
        public int[] globalLight;
        public int[] charLight;
        public eBgEffect bgEffect;
        public string path;
    }

    [Serializable]
    public class dMonster
    {
        public int id;
        public float speed;
        public int group;
    }

    /// <summary>
    /// An active skill's row, with the player's level of it.
    /// </summary>
    [Serializable]
    public class dSkillActive
    {
        public int id;
        public int openLv;
        public int level;
        public int rarity;
        public float cool;
        public long atkValue;
        public long atkValueInc;
        public eSkillDebuff debuffType;
        public long debuffValue;
        public long debuffValueInc;
        public float debuffTime;
    }

    [Serializable]
    public class dDungeonDiff
    {
        /// <summary>
        /// BigInteger, so monster values are not bound to the range of long.
        /// </summary>
        public BigInteger monAtk;
        public BigInteger monHp;
        public BigInteger hpInc;
    }

    [Serializable]
    public class dDungeonTypeInfo
    {
        public int kind;
        /// <summary>
        /// Returned by DungeonMgr.GetDungeonBg for the dungeon being played.
        /// </summary>
        public int bgId;
        public int timeOut;
        public int wave;
        /// <summary>
        /// One entry per dungeon level; DungeonMgr caps a cleared level at this length.
        /// </summary>
        public dDungeonDiff[] diffs;
        public int[] monsterNormal;
        public int[] monsterEpic;
        public int[] monsterBoss;
    }

    [Serializable]
    public class dMission
    {
        public int id;
        public eCondition condType;
        public int condValue;
        public eEventMoveType moveType;
        public nReward[] rewards;
    }

    [Serializable]
    public class dEvent
    {
        public int id;
        public eEventMoveType moveType;
        public string path;
        public int[] bgColor;
        public DateTime startAt;
        public DateTime endAt;
        public float scale1;
        public float scale2;
        public float scale3;
    }

    [Serializable]
    public class dSysAttend
    {
        public int id;
        public DateTime endAt;
    }

    [Serializable]
    public class dExtraAbility
    {
        public int id;
        /// <summary>
        /// EnhanceMgr matches this with the cost row's group to build the reroll pool.
        /// </summary>
        public int group;
        public eEffectType abilityType;
        public long abilityValue;
        /// <summary>
        /// An eRarity value kept as an int; EnhanceMgr indexes its auto-stop toggles with it.
        /// </summary>
        public int rarity;
    }

    [Serializable]
    public class dAwakenEffect
    {
        public int id;
        public long awakenInc;
    }

    [Serializable]
    public class dGear
    {
        public int type;
        public int id;
        public int rarity;
        public int grade;
    }

    [Serializable]
    public class dBox
    {
        public int id;
        public int rarity;
        public int grade;
    }

    [Serializable]
    public class dPvpRew
    {
        public int id;
        public int condValue;
        public int rewardType;
        public int rewardId;
        /// <summary>
        /// Counts are BigInteger, as in nReward and nGoods.
        /// </summary>
        public BigInteger rewardCount;
    }

    [Serializable]
    public class dPvpSys
    {
        public int timeout;
        public int bgId;
    }

    [Serializable]
    public class dColor
    {
        public int id;
        public int[] rgb;
    }

    [Serializable]
    public class dRarity
    {
        public int id;
        public int rarity;
    }

    [Serializable]
    public class dCharStat
    {
        public int id;
        /// <summary>
        /// The point enhancement math uses level - 1, so level 1 pays the base cost and adds no
        /// effect.
        /// </summary>
        public int level;
    }

    [Serializable]
    public class dPvpSpec
    {
        public BigInteger charAtk;
        public BigInteger charHp;
        public float criticalPower;
        public int criticalRate;
        public float move;
        public float speed;
        public int[] skillPreset;
        public int[] skillLv;
        public float[] skillCool;
        public float skillDamage;
    }

    [Serializable]
    public class dGame
    {
        public bool isNotice;
        public DateTime updateStartAt;
        public string updateMsg;
    }

    [Serializable]
    public class dNotice
    {
        public int id;
        public string titleKO;
        public string titleEN;
        public string titleJA;
        public string msgKO;
        public string msgEN;
        public string msgJA;

        public string GetTitle()
        {
            // Korean and Japanese have their own text; any other language code falls back to
            // English.
            switch (LocalizationText.GetLanguage())
            {
                case "KO": return titleKO;
                case "JA": return titleJA;
                default: return titleEN;
            }
        }
        /// <summary>
        /// Uses the same language pick as GetTitle.
        /// </summary>
        public string GetMsg()
        {
            switch (LocalizationText.GetLanguage())
            {
                case "KO": return msgKO;
                case "JA": return msgJA;
                default: return msgEN;
            }
        }
    }

    [Serializable]
    public class dNoticeDatas
    {
        public dNotice[] sysNotice;
    }

    // ---- Goods and rewards ----

    [Serializable]
    public class nReward
    {
        public int rewardType;
        public int rewardId;
        /// <summary>
        /// The count has the same type as nGoods.propertyCount, so a reward count can be moved into
        /// goods without narrowing.
        /// </summary>
        public BigInteger rewardCount;
    }

    [Serializable]
    public class nGoods
    {
        public int propertyType;
        public int propertyId;
        public BigInteger propertyCount;
    }

    /// <summary>
    /// The player's currencies by goods id.
    /// </summary>
    [Serializable]
    public class nPlayCurrency
    {
        public Dictionary<int, BigInteger> goods = new Dictionary<int, BigInteger>();
    }

    // ---- The player's data ----

    [Serializable]
    public class nPlayUser
    {
        public int server;
        /// <summary>
        /// A new save starts at player level 1 and stage 101, which DungeonMgr splits into area 1,
        /// stage 1.
        /// </summary>
        public int playerLv = 1;
        public BigInteger playerExp;
        public int curStage = 101;
        public int clearStage;
        public bool stageRepeat;
        public int usePreset;
        public int[][] skillPresets;
        public int[][] petPresets;
        public int gachaWeaponLv = 1;
        public int gachaArmorLv = 1;
        public int gachaAccLv = 1;
        public int playerIcon;
        public int playerTitle;
        /// <summary>
        /// The equipped gear slots start at -1 rather than 0.
        /// </summary>
        public int weapon = -1;
        public int cape = -1;
        public int hat = -1;
        public int shoes = -1;
        public int earring = -1;
        public int necklace = -1;
        public int ring = -1;
        /// <summary>
        /// Set through SaveDate, which saves at once.
        /// </summary>
        public DateTime saveDate;

        public void Save()
        {
            // Writes the whole object with ES3 under the key playUser in the file named by
            // Global.ES3_PlayDatas, replacing the last save.
            ES3.Save("playUser", this, Global.ES3_PlayDatas);
        }
        public void SaveDate(DateTime date)
        {
            // The date is set before saving, so it is stored along with the rest.
            saveDate = date;
            Save();
        }
    }

    [Serializable]
    public class nPlayCostume
    {
        public int weaponId;
        public int outfitId;
        public int hairColor;
        public int topColor;
        public int eyeColor;
    }

    [Serializable]
    public class nPlayRecord
    {
        public int playTime;
        public int attendCnt;
        public int monsterKill;
        public int stageClear;
        public int gachaWeaponCnt;
        public int gachaArmorCnt;
        public int gachaAccCnt;
        public int gachaTreasureCnt;
        public int composeWeaponCnt;
        public int composeArmorCnt;
        public int composeAccCnt;
        public int composePetSpirit;
        public int enhanceCnt;
        public int renameCnt;
        public int clearDailyQuest;
        /// <summary>
        /// missionLv starts at 1 while every other counter starts at 0.
        /// </summary>
        public int missionLv = 1;
    }

    [Serializable]
    public class nPlayQuest
    {
        public int id;
        public int totalCnt;
    }

    [Serializable]
    public class nPlayDungeon
    {
        /// <summary>
        /// Starts at 1, the same level DungeonMgr shows when a kind has no record.
        /// </summary>
        public int lv = 1;
        public int totalTry;
        public int totalClear;
    }

    [Serializable]
    public class nAwakenSlot
    {
        /// <summary>
        /// The number of open lines; EnhanceMgr rerolls, and counts locks on, only the lines below
        /// it.
        /// </summary>
        public int awaken;
        public int usePreset;
        /// <summary>
        /// extras[preset][line] holds an extra ability id, and a negative value marks an empty
        /// line. EnhanceMgr writes into the usePreset row in place and then calls Save.
        /// </summary>
        public int[][] extras;
        public bool[][] awakenUnlock;

        public void Save()
        {
            // Saved under the key awakenSlot in Global.ES3_CharAwaken, apart from the user data.
            ES3.Save("awakenSlot", this, Global.ES3_CharAwaken);
        }
    }

    [Serializable]
    public class nPlayBuff
    {
        /// <summary>
        /// Three timers, one per eBattleBuffKind value.
        /// </summary>
        public float[] adTimer = new float[3];
        public int atkLv;
        public int expLv;
        public int goldLv;
    }

    [Serializable]
    public class nPlayPvp
    {
        public int availWeeklyIndex = -1;
        public int rewardWeekly;
    }

    [Serializable]
    public class nPlayGuardian
    {
        public int id;
        public int lv;
        /// <summary>
        /// The guardian's own extra ability lines, which GuardianMgr's awakening tab shows.
        /// </summary>
        public int[] extras;
    }

    [Serializable]
    public class nPlayBox
    {
        /// <summary>The chests the player holds, by chest id.</summary>
        public Dictionary<int, int> boxes = new Dictionary<int, int>();
        /// <summary>The chests bought in the shop today, by chest id.</summary>
        public Dictionary<int, int> buyToday = new Dictionary<int, int>();
    }

    [Serializable]
    public class nPlayEvent
    {
        public int id;
        public int point;
        public int count;
    }

    // ---- Achievements ----

    public class nAchivement
    {
        public int id;
        public eContentType contentType;
        public eCondition condition;
        public int condValue;

        /// <summary>
        /// id is the last parameter, unlike the field order.
        /// </summary>
        public nAchivement(eContentType type, eCondition cond, int value, int iid)
        {
            contentType = type;
            condition = cond;
            condValue = value;
            id = iid;
        }
        /// <summary>
        /// A mission becomes a QuestMission achievement carrying its own condition, value and id.
        /// </summary>
        public nAchivement(dMission mission)
            : this(eContentType.QuestMission, mission.condType, mission.condValue, mission.id)
        {
        }
    }

    // ---- Requests and replies ----

    [Serializable]
    public class nUserInfo
    {
        public string userId;
        public int playerLv;
        public int playerIcon;
        public int playerTitle;

        public static nUserInfo GetMyInfo()
        {
            // A snapshot of the current values; later changes to PlayData do not reach it.
            return new nUserInfo { userId = SingleMgr.UserID, playerLv = DataHandler.PlayData.playerLv, playerIcon = DataHandler.PlayData.playerIcon, playerTitle = DataHandler.PlayData.playerTitle };
        }
    }

    [Serializable]
    public class nSaveData
    {
        /// <summary>
        /// The parts of the player's state that travel together in one save.
        /// </summary>
        public nPlayCurrency playCurrency;
        public nPlayUser playUser;
        public nPlayBox playBox;
        public nUserInfo playUserInfo;
        public nPlayRecord playRecordDaily;
        public nPlayRecord playRecordTotal;
        public nPlayEvent playEventRoulette;
        public nPlayEvent playEventRaise;
        public nPlayEvent playEventTrade;
    }

    /// <summary>
    /// The user load reply is a full save plus the server time.
    /// </summary>
    [Serializable]
    public class nUserReturn : nSaveData
    {
        public DateTime serverTime;
    }

    [Serializable]
    public class nSaveReturn
    {
        public int mailCount;
    }

    [Serializable]
    public class nStageRequest
    {
        public int curStage;
        public int clearStage;
        public bool isClear;
    }

    [Serializable]
    public class nStageReturn
    {
        public int curStage;
        public int clearStage;
    }

    [Serializable]
    public class nIdCnt
    {
        public int id;
        public int cnt;
    }

    [Serializable]
    public class cQuestMissionReturn
    {
        /// <summary>
        /// The mission reward reply carries only the updated currencies.
        /// </summary>
        public nPlayCurrency playCurrency;
    }

    // ---- Owned items and unlocks ----

    [Serializable]
    public class nPlayItem
    {
        public int id;
        public bool have;
        /// <summary>
        /// Items start at level 1.
        /// </summary>
        public int level = 1;
    }

    [Serializable]
    public class dSkillPassive
    {
        public int id;
        public int level = 1;
        public eEffectType effectType;
        public long effectValue;
    }

    [Serializable]
    public class dCosCloth
    {
        public int id;
        public bool have;
        public eEffectType effectType;
        public long effectValue;
    }

    /// <summary>
    /// A profile title or icon: the condition that gives it, and a title's effect.
    /// </summary>
    [Serializable]
    public class dProfile : dMission
    {
        public eEffectType effectType;
        public long effectValue;
    }

    /// <summary>
    /// A stat row: the stat of a gold enhancement (by its key), a gear (by part and id) or a pet.
    /// </summary>
    [Serializable]
    public class dStatRow
    {
        public int id;
        public int part;
        public eEffectType effectType;
        public long valueBase;
        public long valueInc;
    }

    [Serializable]
    public class dCosClothSet
    {
        public int id;
        public int[] clothIds;
    }
}

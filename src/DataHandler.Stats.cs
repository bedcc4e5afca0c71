/*
 * Rebuilds every stat bonus in BuffMgr from the player's data. SetBuffStats resets the manager and
 * feeds it, in order, character stats, level points, skills, gear, pets, costumes, titles,
 * awakening and guardian awakening. It then computes the totals and battle power, which must come
 * last. The gear and awakening steps are also public, for refreshing one source on its own.
 */
using System.Collections.Generic;
using IVDataFormat;

public static partial class DataHandler
{
    public static void SetBuffStats()
    {
        BuffMgr.Init();
        BuffMgr buff = BuffMgr.Instance;
        buff.InitExtra();

        foreach (dStatRow row in LoadRows<dStatRow>("CharStat"))
            buff.ChangeCharStat(row.effectType, row.valueBase + row.valueInc * (GetCharStat(row.id).level - 1), false);
        foreach (dPointEnhance row in LoadRows<dPointEnhance>("PointEnhance"))
            buff.ChangeCharLvPoint(row.effectType, row.valueInc * (GetCharLvPoint(row.id).level - 1), false);

        buff.SetSkillLv(GetSkillTotalLevels()[(int)eSkillType.Property] * Const.skillLvDamage);
        foreach (dSkillPassive sk in dicSkillPassive.Values)
            buff.ChangePassiveStat(sk.effectType, sk.effectValue * sk.level, false);

        SetGearStats(buff);
        SetPetStats(buff);

        // Costume and title effects add up, so a new load starts them from nothing.
        foreach (var efcs in new[] { buff.GetCostumeEfcs(), buff.GetTitleEfcs() })
            foreach (eEffectType key in new List<eEffectType>(efcs.Keys))
                efcs[key] = 0;
        foreach (dCosCloth cos in dicCosCloth.Values)
            if (cos.have)
                buff.AddCostumeEfc(cos.effectType, cos.effectValue, false);
        foreach (dProfile title in LoadRows<dProfile>("ProfileTitle"))
            if (sysProfileTitle[title.id].have)
                buff.AddTitleEfc(title.effectType, title.effectValue, false);

        SetAwakenStats(buff);
        buff.SetGuardianAwakenStat();

        buff.CalcAllStat();
        buff.CalcBattlePower();
    }

    public static void SetGearStats(BuffMgr buff)
    {
        var equipped = new Dictionary<int, int>
        {
            { (int)ePartsType.Weapon, PlayData.weapon }, { (int)ePartsType.Armor_Cape, PlayData.cape },
            { (int)ePartsType.Armor_Hat, PlayData.hat }, { (int)ePartsType.Armor_Shoes, PlayData.shoes },
            { (int)ePartsType.Acc_Earring, PlayData.earring }, { (int)ePartsType.Acc_Necklace, PlayData.necklace },
            { (int)ePartsType.Acc_Ring, PlayData.ring }
        };
        foreach (var pair in equipped)
        {
            // The GearStat table is keyed part * 1000 + id, so part 2 with gear 15 finds row 2015.
            // An empty slot (id < 0) or a missing row clears that part's bonus.
            dStatRow row = pair.Value < 0 ? null : Find(LoadTable<dStatRow>("GearStat", r => r.part * 1000 + r.id), pair.Key * 1000 + pair.Value);
            if (row == null)
            {
                buff.SetGearEquip(pair.Key, eEffectType.None, 0, false);
                continue;
            }
            // The level bonus is the row's increment times levels above 1, cast to int, and is
            // read from the equipped gear's entry in dicGearEquip.
            buff.SetGearLv(pair.Key, (int)(row.valueInc * (dicGearEquip[pair.Key][pair.Value].level - 1)), false);
            buff.SetGearEquip(pair.Key, row.effectType, row.valueBase, true);
        }
    }

    /// <summary>
    /// The first three pets of the preset in use, at the level of the strongest.
    /// </summary>
    static void SetPetStats(BuffMgr buff)
    {
        // Only slots 0-2 of the active pet preset are read, and an empty or unknown pet clears its
        // slot. The level bonus is the largest of the pets' increment times levels above 1; it is
        // not a sum.
        int lv = 0;
        for (int i = 0; i < 3; i++)
        {
            int id = PlayData.petPresets[PlayData.usePreset][i];
            dStatRow row = id < 0 ? null : Find(LoadTable<dStatRow>("PetStat", r => r.id), id);
            if (row == null)
            {
                buff.SetPetEquip(i, eEffectType.None, 0, eEffectType.None, 0, eEffectType.None, 0, false);
                continue;
            }
            buff.SetPetEquip(i, row.effectType, row.valueBase, eEffectType.None, 0, eEffectType.None, 0, false);
            lv = System.Math.Max(lv, (int)(row.valueInc * (dicPet[id].level - 1)));
        }
        buff.SetPetLv(lv, true);
    }

    public static void SetAwakenStats(BuffMgr buff)
    {
        // The awakening bonus is cleared first so that slots removed since the last build no
        // longer count.
        buff.AwakenReset();
        int[] extras = AwakenSlot.extras[AwakenSlot.usePreset];
        // Only the first AwakenSlot.awaken slots of the active preset count, and never more than
        // the preset holds. Empty slots, which are -1, are skipped.
        for (int i = 0; i < AwakenSlot.awaken && i < extras.Length; i++)
        {
            if (extras[i] < 0)
                continue;
            dExtraAbility ability = GetExtraAbility(extras[i]);
            buff.ChangeAwakenStat(ability.abilityType, ability.abilityValue, false);
        }
    }
}

/*
 * Decides whether the player meets one achievement or quest condition by reading shared static
 * game state: play records, dungeon progress, gear ownership arrays, skill, costume and pet
 * dictionaries, and buff timers. isClearAchievements switches on the condition of the given
 * nAchivement and compares the matching stat with its condValue, mostly returning 1 when it is met
 * and 0 when it is not. For repeatable quests it instead returns how many more completions the
 * current progress covers beyond those already counted in playQuestRepeat. The composite
 * gear-ownership conditions call the method again on their weapon, armor and accessory parts, and
 * only the event day-clear condition reads the clearAllDay argument.
 */
using System.Collections.Generic;
using UnityEngine;


using IVDataFormat;

public static partial class DataHandler
{
    #region 달성도 체크
    //달성도 체크
    public static int isClearAchievements(nAchivement achive, int clearAllDay = 0)
    {
        // retVal stays 0 unless a case assigns it, so every case that breaks instead of returning
        // reaches the final return and reports the condition as not met.
        int retVal = 0;
        // i and j are shared by several cases as loop counters. In the costume cases j also counts
        // owned items, which relies on it being 0 when the case starts.
        int i = 0;
        int j = 0;
        // totalcnt starts at 0. The enhance-point, skill-level and pet sums add into it without
        // resetting it, while the gear-ownership and gear-enhance cases reset it before summing.
        int totalcnt = 0;
        // Holds the dictionary returned by GetCharLvPoints for the enhance-point total.
        Dictionary<int, dCharStat> charLvPoints;

        // Several cases use the achievement's contentType to choose between daily and lifetime
        // records. For RepeatQuest, contentType also turns the result from a 0/1 flag into a count
        // of completions.
        switch (achive.condition)
        {
            #region PLAY
            // The comparison is strict: with condValue 50 the result is 1 only once GetMaxStage
            // returns 51 or more. The player-level check below passes at equality.
            case eCondition.StageClear: return (GetMaxStage() > achive.condValue) ? 1 : 0;
            // Passes at equality, so a condValue of 30 is met at player level 30.
            case eCondition.PlayerLv: return (PlayData.playerLv < achive.condValue) ? 0 : 1;
            // Like the stage check, the awaken level must exceed condValue, not merely equal it.
            case eCondition.PlayerAwaken: return (PlayDgAwaken.lv > achive.condValue) ? 1 : 0;
            // Play time here is in minutes. Daily quests compare today's record, and every other
            // content type compares the lifetime record.
            case eCondition.PlayTimeM:
                if (achive.contentType == eContentType.DailyQuest)
                {
                    // Written with the operands swapped, but it is the same at-least test: equal
                    // play time passes.
                    return (achive.condValue > PlayerDailyRecord.playTime) ? 0 : 1;
                }
                else
                {
                    return (PlayerTotalRecord.playTime < achive.condValue) ? 0 : 1;
                }
            // Integer division turns the lifetime minute count into whole hours before comparing.
            // For example, 179 minutes count as 2 hours and fail a condValue of 3.
            case eCondition.PlayTimeH: return ((PlayerTotalRecord.playTime / 60) < achive.condValue) ? 0 : 1;
            // Daily quests and quest missions both read the daily attendance count. Every other
            // type reads the lifetime count.
            case eCondition.PlayAtttend://출석
                if (achive.contentType == eContentType.DailyQuest || achive.contentType == eContentType.QuestMission)
                {
                    return (achive.condValue > PlayerDailyRecord.attendCnt) ? 0 : 1;
                }
                else
                {
                    return (achive.condValue > PlayerTotalRecord.attendCnt) ? 0 : 1;
                }
            //몬스터
            case eCondition.MonsterCnt:
                // Daily quests count today's kills, repeat quests count extra completions, and any
                // other type is a plain lifetime threshold.
                if (achive.contentType == eContentType.DailyQuest)
                {
                    return (achive.condValue > PlayerDailyRecord.monsterKill) ? 0 : 1;
                }
                else if (achive.contentType == eContentType.RepeatQuest)
                {
                    // playQuestRepeat is indexed by id - 1, so repeat quest ids start at 1.
                    // totalCnt is the number of completions already counted, and condValue times
                    // totalCnt is the progress those completions have used up.
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    // Returns how many more full condValue steps the lifetime kills cover beyond
                    // the used-up progress. Example: condValue 100, totalCnt 2 and 350 kills give
                    // totalcnt 200, and (350 - 200) / 100 = 1; with 190 kills the result is 0.
                    // condValue must not be 0 here, because it is the divisor.
                    return (PlayerTotalRecord.monsterKill >= totalcnt) ? ((PlayerTotalRecord.monsterKill - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.monsterKill < achive.condValue) ? 0 : 1;
                }
            // Conditions with no check break out of the switch and reach the final return of
            // retVal, which is 0.
            case eCondition.EliteCnt: break;//미구현
            case eCondition.BossCnt: break;//미구현
            //가챠

            case eCondition.GachaAll:
                // The all-gacha count adds the four category counters. Daily quests use today's
                // record and every other type uses the lifetime totals.
                if (achive.contentType == eContentType.DailyQuest)
                {
                    // The four daily counters are summed before the comparison, so the draws can
                    // come from any mix of categories.
                    return (achive.condValue > PlayerDailyRecord.gachaWeaponCnt + PlayerDailyRecord.gachaArmorCnt + PlayerDailyRecord.gachaAccCnt + PlayerDailyRecord.gachaTreasureCnt) ? 0 : 1;
                }
                else
                {
                    return ((PlayerTotalRecord.gachaWeaponCnt + PlayerTotalRecord.gachaArmorCnt + PlayerTotalRecord.gachaAccCnt + PlayerTotalRecord.gachaTreasureCnt) >= achive.condValue) ? 1 : 0;
                }
            // Uses the same repeat-count formula as the monster case, applied to lifetime weapon
            // draws. Other content types get a plain threshold.
            case eCondition.GachaWeapon:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.gachaWeaponCnt >= totalcnt) ? ((PlayerTotalRecord.gachaWeaponCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.gachaWeaponCnt < achive.condValue) ? 0 : 1;
                }
            // The armor, accessory and treasure gacha cases repeat this pattern, each with its own
            // lifetime counter.
            case eCondition.GachaArmor:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.gachaArmorCnt >= totalcnt) ? ((PlayerTotalRecord.gachaArmorCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.gachaArmorCnt < achive.condValue) ? 0 : 1;
                }
            case eCondition.GachaAcc:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.gachaAccCnt >= totalcnt) ? ((PlayerTotalRecord.gachaAccCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.gachaAccCnt < achive.condValue) ? 0 : 1;
                }
            case eCondition.GachaTreasure:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.gachaTreasureCnt >= totalcnt) ? ((PlayerTotalRecord.gachaTreasureCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.gachaTreasureCnt < achive.condValue) ? 0 : 1;
                }
            // Gacha levels are read straight from PlayData and pass at equality with condValue.
            case eCondition.GachaWeaponLv: return (PlayData.gachaWeaponLv < achive.condValue) ? 0 : 1;
            case eCondition.GachaArmorLv: return (PlayData.gachaArmorLv < achive.condValue) ? 0 : 1;
            case eCondition.GachaAccLv: return (PlayData.gachaAccLv < achive.condValue) ? 0 : 1;
            //장비
            case eCondition.EquipLvAll: return ((GetGearTotalLevels((int)ePartsType.Weapon)[0] + GetGearTotalLevels((int)ePartsType.Armor_Cape)[0]
                + GetGearTotalLevels((int)ePartsType.Armor_Hat)[0] + GetGearTotalLevels((int)ePartsType.Armor_Shoes)[0] + GetGearTotalLevels((int)ePartsType.Acc_Earring)[0]
                + GetGearTotalLevels((int)ePartsType.Acc_Necklace)[0] + GetGearTotalLevels((int)ePartsType.Acc_Ring)[0]) < achive.condValue) ? 0 : 1;
            // Element 0 of each GetGearTotalLevels result is what gets summed. The all-gear case
            // above adds it over all seven part types. This case uses the weapon alone, and the
            // next two use the three armor parts and the three accessory parts.
            case eCondition.EquipLvWeapon: return (GetGearTotalLevels((int)ePartsType.Weapon)[0] < achive.condValue) ? 0 : 1;
            case eCondition.EquipLvArmor: return ((GetGearTotalLevels((int)ePartsType.Armor_Cape)[0]
                + GetGearTotalLevels((int)ePartsType.Armor_Hat)[0] + GetGearTotalLevels((int)ePartsType.Armor_Shoes)[0]) < achive.condValue) ? 0 : 1;
            case eCondition.EquipLvAcc: return ((GetGearTotalLevels((int)ePartsType.Acc_Earring)[0]
                + GetGearTotalLevels((int)ePartsType.Acc_Necklace)[0] + GetGearTotalLevels((int)ePartsType.Acc_Ring)[0]) < achive.condValue) ? 0 : 1;
            // Treasure gear level has no check, so it ends as 0.
            case eCondition.EquipLvTreasure: break;//미구현
            //강화
            case eCondition.EnhanceGoldAll: return ((GetCharStat((int)ePlayerPower.Atk).level + GetCharStat((int)ePlayerPower.Hp).level + GetCharStat((int)ePlayerPower.Def).level) < achive.condValue) ? 0 : 1;
            // The gold-enhance cases read levels from GetCharStat. The all case above sums the
            // attack, HP and defense levels, while attack and HP alone also support the
            // repeat-count form.
            case eCondition.EnhanceGoldAtk:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (GetCharStat((int)ePlayerPower.Atk).level >= totalcnt) ? ((GetCharStat((int)ePlayerPower.Atk).level - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (GetCharStat((int)ePlayerPower.Atk).level < achive.condValue) ? 0 : 1;
                }

            case eCondition.EnhanceGoldHp:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (GetCharStat((int)ePlayerPower.Hp).level >= totalcnt) ? ((GetCharStat((int)ePlayerPower.Hp).level - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (GetCharStat((int)ePlayerPower.Hp).level < achive.condValue) ? 0 : 1;
                }
            case eCondition.EnhanceGoldAtkCount:
                // Unlike EnhanceGoldAtk, this Count variant applies the repeat formula for every
                // content type. It therefore always returns a completion count and always needs a
                // playQuestRepeat entry at id - 1.
                totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                return (GetCharStat((int)ePlayerPower.Atk).level >= totalcnt) ? ((GetCharStat((int)ePlayerPower.Atk).level - totalcnt) / achive.condValue) : 0;
            case eCondition.EnhanceGoldHpCount:
                totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                return (GetCharStat((int)ePlayerPower.Hp).level >= totalcnt) ? ((GetCharStat((int)ePlayerPower.Hp).level - totalcnt) / achive.condValue) : 0;
            //강화 레벨
            case eCondition.EnhancePointAll:
                // This sums keys 1 through Count of the dictionary. Each entry counts level - 1, so a
                // point at its base level 1 adds nothing.
                charLvPoints = GetCharLvPoints();
                for (i = 1; i <= charLvPoints.Count; i++)
                {
                    totalcnt += charLvPoints[i].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            // Single enhance points compare their raw level, without the minus one used in the
            // total above, so a point at base level already counts as 1.
            case eCondition.EnhancePointAtk: return (GetCharLvPoint((int)ePlayerPower.Atk).level < achive.condValue) ? 0 : 1;
            case eCondition.EnhancePointHp: return (GetCharLvPoint((int)ePlayerPower.Hp).level < achive.condValue) ? 0 : 1;
            //스킬
            case eCondition.SkillEquip://장착스킬
                // Only the first four slots of the preset chosen by PlayData.usePreset are
                // checked. The condition is met as soon as one slot holds something other than -1,
                // and condValue is not read.
                for (i = 0; i < 4; i++)
                {
                    if (PlayData.skillPresets[PlayData.usePreset][i] != -1) return 1;//하나라도 '-1'이 아니면
                }
                return 0;//없으면 0

            case eCondition.SkillLvAll:
                // GetSkillTotalLevels returns an array indexed by skill type, and only its
                // Property entry is compared here.
                return ((GetSkillTotalLevels())[(int)eSkillType.Property] < achive.condValue) ? 0 : 1;
            case eCondition.SkillLvActive:
                // Active skills are read with keys 1 to Count. Skills whose openLv is above the
                // current player level are skipped, and each counted skill adds level - 1.
                // Example: two open skills at levels 3 and 1 give 2.
                for (i = 0; i < dicSkillActive.Count; i++)
                {
                    if (dicSkillActive[i + 1].openLv > PlayData.playerLv)
                        continue;
                    totalcnt += dicSkillActive[i + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.SkillLvPassive:
                // Passive skills are summed the same way, but without the openLv filter.
                for (i = 0; i < dicSkillPassive.Count; i++)
                {
                    totalcnt += dicSkillPassive[i + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;


            //특성
            case eCondition.ChangeAbility://특성 장착
                // Mirrors the skill-preset check over six slots of the preset chosen by
                // AwakenSlot.usePreset. Assigning retVal here does not change the result, since
                // the value is returned at once.
                for (i = 0; i < 6; i++)
                {
                    if (AwakenSlot.extras[AwakenSlot.usePreset][i] != -1) return retVal = 1;//하나라도 '-1'이 아니면 
                }
                return retVal = 0;//없으면 0

            //코스튬
            case eCondition.CosHave: return (GetCosCloth(achive.condValue).have) ? 1 : 0;
            // Counts owned costumes by walking keys 1 to Count and asking GetCosCloth about each
            // entry's id.
            case eCondition.CosCnt:
                for (i = 1; i < dicCosCloth.Count + 1; i++)
                {
                    if (GetCosCloth(dicCosCloth[i].id).have)
                        j++;
                }
                return (j < achive.condValue) ? 0 : 1;

            case eCondition.CosSetHave:
                // IsHaveClothSet decides whether the player owns the set whose id is condValue.
                return (IsHaveClothSet(achive.condValue)) ? 1 : 0;
            // The same counting loop as CosCnt, run over costume sets.
            case eCondition.CosSetCnt:
                for (i = 1; i < dicCosClothSet.Count + 1; i++)
                {
                    if (IsHaveClothSet(dicCosClothSet[i].id))
                        j++;
                }
                return (j < achive.condValue) ? 0 : 1;
            //장비소지

            case eCondition.EquipHaveAll:
                // Each part is checked by a recursive call with a new Title achievement. The first
                // part that returns 0 or less ends the check with 0, and all three parts must pass
                // for a 1. The target cases read neither condValue nor contentType, so the other
                // constructor arguments do not affect the result. The grade cases below follow the
                // same shape.
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponAll, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorAll, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccAll, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveD:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponD, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorD, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccD, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveC:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponC, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorC, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccC, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveB:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponB, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorB, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccB, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveA:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponA, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorA, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccA, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveS:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponS, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorS, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccS, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveSS:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponSS, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorSS, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccSS, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveSR:
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponSR, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorSR, 1, 1)) <= 0) return 0;
                if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccSR, 1, 1)) <= 0) return retVal = 0;
                else return retVal = 1;
            case eCondition.EquipHaveWeaponAll:
                totalcnt = 0;
                // Only the sum over arrHaveWeapon is compared with 7 * 4 = 28. The total can
                // therefore be reached with uneven counts across the indices.
                for (int q = 0; q < arrHaveWeapon.Length; q++)
                {
                    totalcnt += arrHaveWeapon[q];
                }
                return (totalcnt < 7 * 4) ? 0 : 1;
            // Each of arrHaveWeapon indices 0 to 6 has its own case, and that index alone must
            // reach at least 4.
            case eCondition.EquipHaveWeaponD: return (arrHaveWeapon[0] < 4) ? 0 : 1;
            case eCondition.EquipHaveWeaponC: return (arrHaveWeapon[1] < 4) ? 0 : 1;
            case eCondition.EquipHaveWeaponB: return (arrHaveWeapon[2] < 4) ? 0 : 1;
            case eCondition.EquipHaveWeaponA: return (arrHaveWeapon[3] < 4) ? 0 : 1;
            case eCondition.EquipHaveWeaponS: return (arrHaveWeapon[4] < 4) ? 0 : 1;
            case eCondition.EquipHaveWeaponSS: return (arrHaveWeapon[5] < 4) ? 0 : 1;
            case eCondition.EquipHaveWeaponSR: return (arrHaveWeapon[6] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorAll:
                totalcnt = 0;
                // arrHaveArmor is two-dimensional. GetUpperBound gives the last index of each
                // dimension, so every element is summed before the total is compared with 3 * 7 *
                // 4 = 84. j is reused here as the inner loop counter.
                for (i = 0; i <= arrHaveArmor.GetUpperBound(0); i++)
                    for (j = 0; j <= arrHaveArmor.GetUpperBound(1); j++)
                        totalcnt += arrHaveArmor[i, j];

                return (totalcnt < 3 * 7 * 4) ? 0 : 1;
            // The first index selects one of three rows and the second selects the column. The
            // case fails if any of the three rows holds fewer than 4 in that column.
            case eCondition.EquipHaveArmorD: return (arrHaveArmor[0, 0] < 4 || arrHaveArmor[1, 0] < 4 || arrHaveArmor[2, 0] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorC: return (arrHaveArmor[0, 1] < 4 || arrHaveArmor[1, 1] < 4 || arrHaveArmor[2, 1] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorB: return (arrHaveArmor[0, 2] < 4 || arrHaveArmor[1, 2] < 4 || arrHaveArmor[2, 2] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorA: return (arrHaveArmor[0, 3] < 4 || arrHaveArmor[1, 3] < 4 || arrHaveArmor[2, 3] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorS: return (arrHaveArmor[0, 4] < 4 || arrHaveArmor[1, 4] < 4 || arrHaveArmor[2, 4] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorSS: return (arrHaveArmor[0, 5] < 4 || arrHaveArmor[1, 5] < 4 || arrHaveArmor[2, 5] < 4) ? 0 : 1;
            case eCondition.EquipHaveArmorSR: return (arrHaveArmor[0, 6] < 4 || arrHaveArmor[1, 6] < 4 || arrHaveArmor[2, 6] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccAll:
                totalcnt = 0;
                // The same summation and the same total of 84, applied to arrHaveAcc.
                for (i = 0; i <= arrHaveAcc.GetUpperBound(0); i++)
                    for (j = 0; j <= arrHaveAcc.GetUpperBound(1); j++)
                        totalcnt += arrHaveAcc[i, j];

                return (totalcnt < 3 * 7 * 4) ? 0 : 1;
            // The same rule as armor: all three accessory rows must hold at least 4 in the given
            // column.
            case eCondition.EquipHaveAccD: return (arrHaveAcc[0, 0] < 4 || arrHaveAcc[1, 0] < 4 || arrHaveAcc[2, 0] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccC: return (arrHaveAcc[0, 1] < 4 || arrHaveAcc[1, 1] < 4 || arrHaveAcc[2, 1] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccB: return (arrHaveAcc[0, 2] < 4 || arrHaveAcc[1, 2] < 4 || arrHaveAcc[2, 2] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccA: return (arrHaveAcc[0, 3] < 4 || arrHaveAcc[1, 3] < 4 || arrHaveAcc[2, 3] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccS: return (arrHaveAcc[0, 4] < 4 || arrHaveAcc[1, 4] < 4 || arrHaveAcc[2, 4] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccSS: return (arrHaveAcc[0, 5] < 4 || arrHaveAcc[1, 5] < 4 || arrHaveAcc[2, 5] < 4) ? 0 : 1;
            case eCondition.EquipHaveAccSR: return (arrHaveAcc[0, 6] < 4 || arrHaveAcc[1, 6] < 4 || arrHaveAcc[2, 6] < 4) ? 0 : 1;

            // The One variants need a count of only 1 at a single weapon index, from 0 to 6.
            case eCondition.EquipHaveWeaponNOne: return (arrHaveWeapon[0] < 1) ? 0 : 1;
            case eCondition.EquipHaveWeaponROne: return (arrHaveWeapon[1] < 1) ? 0 : 1;
            case eCondition.EquipHaveWeaponEOne: return (arrHaveWeapon[2] < 1) ? 0 : 1;
            case eCondition.EquipHaveWeaponUOne: return (arrHaveWeapon[3] < 1) ? 0 : 1;
            case eCondition.EquipHaveWeaponLOne: return (arrHaveWeapon[4] < 1) ? 0 : 1;
            case eCondition.EquipHaveWeaponHOne: return (arrHaveWeapon[5] < 1) ? 0 : 1;
            case eCondition.EquipHaveWeaponMOne: return (arrHaveWeapon[6] < 1) ? 0 : 1;

            // Earring variants read row 0 of arrHaveAcc and need at least 1 in the given column.
            case eCondition.EquipHaveEarNOne: return (arrHaveAcc[0, 0] < 1) ? 0 : 1;
            case eCondition.EquipHaveEarROne: return (arrHaveAcc[0, 1] < 1) ? 0 : 1;
            case eCondition.EquipHaveEarEOne: return (arrHaveAcc[0, 2] < 1) ? 0 : 1;
            case eCondition.EquipHaveEarUOne: return (arrHaveAcc[0, 3] < 1) ? 0 : 1;
            case eCondition.EquipHaveEarLOne: return (arrHaveAcc[0, 4] < 1) ? 0 : 1;
            case eCondition.EquipHaveEarHOne: return (arrHaveAcc[0, 5] < 1) ? 0 : 1;
            case eCondition.EquipHaveEarMOne: return (arrHaveAcc[0, 6] < 1) ? 0 : 1;

            //던전 도전
            case eCondition.DgTryAll: return (PlayDgGold.totalTry + PlayDgReinStone.totalTry + PlayDgAwakenStone.totalTry + PlayDgPet.totalTry < achive.condValue) ? 0 : 1;
            // Try and clear counts pass at equality. The all cases add the four dungeon records
            // together.
            case eCondition.DgTryGold: return (PlayDgGold.totalTry < achive.condValue) ? 0 : 1;
            case eCondition.DgTryEnhance: return (PlayDgReinStone.totalTry < achive.condValue) ? 0 : 1;
            case eCondition.DgTryAwaken: return (PlayDgAwakenStone.totalTry < achive.condValue) ? 0 : 1;
            case eCondition.DgTryPet: return (PlayDgPet.totalTry < achive.condValue) ? 0 : 1;
            //던전 클리어
            case eCondition.DgClearAll: return (PlayDgGold.totalClear + PlayDgReinStone.totalClear + PlayDgAwakenStone.totalClear + PlayDgPet.totalClear < achive.condValue) ? 0 : 1;
            case eCondition.DgClearGold: return (PlayDgGold.totalClear < achive.condValue) ? 0 : 1;
            case eCondition.DgClearEnhance: return (PlayDgReinStone.totalClear < achive.condValue) ? 0 : 1;
            case eCondition.DgClearAwaken: return (PlayDgAwakenStone.totalClear < achive.condValue) ? 0 : 1;
            case eCondition.DgClearPet: return (PlayDgPet.totalClear < achive.condValue) ? 0 : 1;
            //던전 스테이지
            case eCondition.DgStageGold: return (PlayDgGold.lv > achive.condValue) ? 1 : 0;
            // Dungeon stage checks require lv to exceed condValue strictly.
            case eCondition.DgStageEnhance: return (PlayDgReinStone.lv > achive.condValue) ? 1 : 0;
            case eCondition.DgStageAwaken: return (PlayDgAwakenStone.lv > achive.condValue) ? 1 : 0;
            // The pet dungeon splits condValue into its hundreds and its remainder before
            // comparing. For example, condValue 305 gives (3 - 1) * 10 + 5 = 25, so lv must be
            // above 25, and condValue 101 gives a threshold of 1.
            case eCondition.DgStagePet: return (PlayDgPet.lv > ((achive.condValue / 100) - 1) * 10 + achive.condValue % 100) ? 1 : 0;

            //장비제작
            case eCondition.EquipComposeAll:
                // Only daily quests have a check here, summing today's three compose counters.
                // Other content types break out and end as 0.
                if (achive.contentType == eContentType.DailyQuest)
                {
                    return (achive.condValue > PlayerDailyRecord.composeWeaponCnt + PlayerDailyRecord.composeArmorCnt + PlayerDailyRecord.composeAccCnt) ? 0 : 1;
                }
                break;
            // Weapon, armor and accessory crafting use the repeat-count formula for RepeatQuest
            // and a lifetime threshold otherwise.
            case eCondition.EquipComposeWeapon:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.composeWeaponCnt >= totalcnt) ? ((PlayerTotalRecord.composeWeaponCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.composeWeaponCnt < achive.condValue) ? 0 : 1;
                }
            case eCondition.EquipComposeArmor:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.composeArmorCnt >= totalcnt) ? ((PlayerTotalRecord.composeArmorCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.composeArmorCnt < achive.condValue) ? 0 : 1;
                }
            case eCondition.EquipComposeAcc:
                if (achive.contentType == eContentType.RepeatQuest)
                {
                    totalcnt = achive.condValue * playQuestRepeat[achive.id - 1].totalCnt;
                    return (PlayerTotalRecord.composeAccCnt >= totalcnt) ? ((PlayerTotalRecord.composeAccCnt - totalcnt) / achive.condValue) : 0;
                }
                else
                {
                    return (PlayerTotalRecord.composeAccCnt < achive.condValue) ? 0 : 1;
                }
            //장비장착
            case eCondition.EquipWeapon: return (PlayData.weapon == -1) ? 0 : 1;
            // An equipment slot holding -1 counts as empty and any other value passes. condValue
            // is not read.
            case eCondition.EquipArmorCape: return (PlayData.cape == -1) ? 0 : 1;
            case eCondition.EquipArmorHat: return (PlayData.hat == -1) ? 0 : 1;
            case eCondition.EquipArmorShoes: return (PlayData.shoes == -1) ? 0 : 1;
            case eCondition.EquipAccEar: return (PlayData.earring == -1) ? 0 : 1;
            case eCondition.EquipAccNeck: return (PlayData.necklace == -1) ? 0 : 1;
            case eCondition.EquipAccRing: return (PlayData.ring == -1) ? 0 : 1;

            //강화
            case eCondition.EnhanceGear: break;
            // Gear enhance totals walk keys 1 to Count of the part's dictionary and add level - 1
            // only for entries with have set. Unowned gear and gear at base level add nothing.
            // Example: owned weapons at levels 4 and 1 give 3.
            case eCondition.EnhanceWeapon:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Weapon].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Weapon][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Weapon][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;

            // The armor total adds cape, hat and shoes, one after another, into the same running
            // sum before comparing.
            case eCondition.EnhanceArmor:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Armor_Cape].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Armor_Cape][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Armor_Cape][m + 1].level - 1;
                }
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Armor_Hat].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Armor_Hat][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Armor_Hat][m + 1].level - 1;
                }
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Armor_Shoes].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Armor_Shoes][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Armor_Shoes][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;

            // The single-part armor and accessory cases run the same loop over one dictionary.
            case eCondition.EnhanceArmorCape:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Armor_Cape].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Armor_Cape][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Armor_Cape][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.EnhanceArmorHat:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Armor_Hat].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Armor_Hat][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Armor_Hat][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.EnhanceArmorShoes:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Armor_Shoes].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Armor_Shoes][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Armor_Shoes][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            // The accessory total adds earring, necklace and ring into one sum.
            case eCondition.EnhanceAcc:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Acc_Earring].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Acc_Earring][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Acc_Earring][m + 1].level - 1;
                }
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Acc_Necklace].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Acc_Necklace][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Acc_Necklace][m + 1].level - 1;
                }
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Acc_Ring].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Acc_Ring][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Acc_Ring][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.EnhanceAccEar:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Acc_Earring].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Acc_Earring][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Acc_Earring][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.EnhanceAccNeck:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Acc_Necklace].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Acc_Necklace][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Acc_Necklace][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.EnhanceAccRing:
                totalcnt = 0;
                for (int m = 0; m < dicGearEquip[(int)ePartsType.Acc_Ring].Count; m++)
                {
                    if (dicGearEquip[(int)ePartsType.Acc_Ring][m + 1].have)
                        totalcnt += dicGearEquip[(int)ePartsType.Acc_Ring][m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            // Treasure uses its own dictionary with the same rule: owned entries only, each adding
            // level - 1.
            case eCondition.EnhanceTreasure:
                totalcnt = 0;
                for (int m = 0; m < dicGearTreasure.Count; m++)
                {
                    if (dicGearTreasure[m + 1].have)
                        totalcnt += dicGearTreasure[m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;

            //펫
            case eCondition.PetEnhance:
                // Pets follow the same owned-only, level - 1 sum. It relies on totalcnt still
                // being 0 from its declaration.
                for (int m = 0; m < dicPet.Count; m++)
                {
                    if (dicPet[m + 1].have)
                        totalcnt += dicPet[m + 1].level - 1;
                }
                return (totalcnt < achive.condValue) ? 0 : 1;
            case eCondition.PetHave:
                // condValue is used directly as the pet's key, not as a count.
                return (dicPet[achive.condValue].have) ? 1 : 0;
            //정령 조합
            case eCondition.PetspiritCompose:
                // Compares the lifetime spirit compose count and passes at equality.
                return (PlayerTotalRecord.composePetSpirit < achive.condValue) ? 0 : 1;

            //일일퀘스트
            case eCondition.DailyQuestClear:
                // Compares today's count of cleared daily quests and passes at equality.
                return (PlayerDailyRecord.clearDailyQuest < achive.condValue) ? 0 : 1;
            case eCondition.DailyQuestClearTotal: break;//미구현
            //아이콘/칭호
            case eCondition.EquipIcon:
                // Icon and title conditions need exact equality with condValue, so having a
                // different one equipped fails.
                return (PlayData.playerIcon == achive.condValue) ? 1 : 0;
            case eCondition.EquipTitle:
                return (PlayData.playerTitle == achive.condValue) ? 1 : 0;

            //라운지
            case eCondition.UseDia: break;//미구현

            //자동전투
            case eCondition.AutoBattle:
                // Returns the current auto-battle state from BattleMgr. condValue is not read.
                return (BattleMgr.GetAuto()) ? 1 : 0;

            case eCondition.RenameCnt:
                // Compares the lifetime rename count and passes at equality.
                return (PlayerTotalRecord.renameCnt < achive.condValue) ? 0 : 1;

            case eCondition.ActivateADbuff:
                // Met while any of the three ad timers is above 0.
                return (PlayBuff.adTimer[0] <= 0 && PlayBuff.adTimer[1] <= 0 && PlayBuff.adTimer[2] <= 0) ? 0 : 1;
            case eCondition.ActivateADbuffAtk:
                // The attack, exp and gold cases read adTimer indices 0, 1 and 2, in that order.
                return (PlayBuff.adTimer[0] > 0) ? 1 : 0;
            case eCondition.ActivateADbuffExp:
                return (PlayBuff.adTimer[1] > 0) ? 1 : 0;
            case eCondition.ActivateADbuffGold:
                return (PlayBuff.adTimer[2] > 0) ? 1 : 0;
            case eCondition.ADbuffAtkLv:
                // Buff levels are read from PlayBuff and pass at equality.
                return (PlayBuff.atkLv < achive.condValue) ? 0 : 1;
            case eCondition.ADbuffExpLv:
                return (PlayBuff.expLv < achive.condValue) ? 0 : 1;
            case eCondition.ADbuffGoldLv:
                return (PlayBuff.goldLv < achive.condValue) ? 0 : 1;

            //이벤트 - 일일 퀘스트 n일 연속 달성
            case eCondition.EventQuestDayClear:
                // The only case that uses clearAllDay. It passes the argument to
                // GetPlayEventQuestDayClearCount and compares the count it returns with condValue.
                return (GetPlayEventQuestDayClearCount(clearAllDay) < achive.condValue) ? 0 : 1;

            // Also has no check, so it falls through to the final 0.
            case eCondition.Etc: break;//미구현
            // Any condition not listed returns 0 directly.
            default: return 0;
            #endregion
        }
        // Reached only by the cases that break. None of them assign retVal first, so this always
        // returns 0.
        return retVal;
    }
    #endregion
}

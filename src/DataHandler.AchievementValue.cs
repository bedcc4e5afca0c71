/*
 * Reads the player's current progress toward one achievement or quest condition from shared static
 * game state and returns it as an int. A single switch on achive.condition picks the source:
 * stage, level and play records, character and skill levels, costume, equipment, pet and dungeon
 * data, and active buffs. For several conditions achive.contentType then chooses the source.
 * DailyQuest reads PlayerDailyRecord, RepeatQuest subtracts a multiple of condValue from a running
 * total, and other types read PlayerTotalRecord. Ownership and equipped-state conditions yield 0
 * or 1, and the combined equipment-set checks call isClearAchievements with temporary nAchivement
 * objects. Conditions with no case return -1.
 */
using System.Collections.Generic;
using UnityEngine;
using IVDataFormat;

public static partial class DataHandler
{
	/// <summary>
	/// 업적 진행상황 체크
	/// </summary>
	/// <returns>The achievement value.</returns>
	/// <param name="achive">Achive.</param>
	public static int GetAchievementValue(nAchivement achive)
	{
		// value, bufVal and totalLv are shared scratch locals. Every case returns before leaving
		// the switch, so each call starts them at zero. The summing cases either rely on that
		// starting value or reset the local first.
		int value = 0;
		int bufVal = 0;

		int totalLv = 0;
		// Only EnhancePointAll uses dicStat, to hold the dictionary that GetCharLvPoints returns.
		Dictionary<int, dCharStat> dicStat;

		// Each case returns directly. Where a case has contentType branches, the first matching
		// branch decides which record or formula is used.
		switch (achive.condition)
		{
			case eCondition.StageClear:
				{
					value = DataHandler.GetMaxStage();
				}
				return value;

			case eCondition.PlayerLv:
				{
					value = PlayData.playerLv;
				}
				return value;

			case eCondition.PlayerAwaken:
				{
					// Reports the stored awaken level minus one, so lv 1 reports 0 and lv 4
					// reports 3.
					value = PlayDgAwaken.lv - 1;
				}
				return value;

			case eCondition.PlayTimeM:
				// DailyQuest reads the daily record. Every other content type, RepeatQuest
				// included, reads the lifetime total.
				if (achive.contentType == eContentType.DailyQuest)
				{
					return value = PlayerDailyRecord.playTime;
				}
				else
				{
					return value = PlayerTotalRecord.playTime;
				}

			case eCondition.PlayTimeH:
				{
					// Integer division truncates toward zero, so a playTime of 125 gives 2 and 59
					// gives 0. This case always reads the total record, whatever the contentType.
					return value = PlayerTotalRecord.playTime / 60;
				}

			case eCondition.PlayAtttend:
				// DailyQuest and QuestMission both read the daily attendance count. Any other type
				// reads the lifetime count.
				if (achive.contentType == eContentType.DailyQuest)
				{
					return value = PlayerDailyRecord.attendCnt;
				}
				else if (achive.contentType == eContentType.QuestMission)
				{
					return value = PlayerDailyRecord.attendCnt;
				}
				else
				{
					return value = PlayerTotalRecord.attendCnt;
				}

			case eCondition.MonsterCnt:
				if (achive.contentType == eContentType.DailyQuest)
				{
					return value = PlayerDailyRecord.monsterKill;
				}
				else if (achive.contentType == eContentType.RepeatQuest)
				{
					// The repeat-quest value is the lifetime kill count minus condValue times the
					// totalCnt stored at playQuestRepeat[achive.id - 1]. For example, condValue
					// 100, totalCnt 2 and 250 kills give 250 - 200 = 50. The same formula recurs
					// below for the gacha, gold-enhance and compose repeat cases, and achive.id
					// must be at least 1 for that index.
					return value = PlayerTotalRecord.monsterKill - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.monsterKill;
				}

			case eCondition.EliteCnt:
				{

				}
				return value;

			case eCondition.BossCnt:
				{

				}
				return value;

			case eCondition.GachaAll:
				{
					if (achive.contentType == eContentType.DailyQuest)
					{
						// The daily sum adds four gacha counters, treasure included. The repeat
						// and default branches below add only the weapon, armor and accessory
						// counters.
						return value = PlayerDailyRecord.gachaWeaponCnt + PlayerDailyRecord.gachaArmorCnt + PlayerDailyRecord.gachaAccCnt + PlayerDailyRecord.gachaTreasureCnt;
					}
					else if (achive.contentType == eContentType.RepeatQuest)
					{
						return value = (PlayerTotalRecord.gachaWeaponCnt + PlayerTotalRecord.gachaArmorCnt + PlayerTotalRecord.gachaAccCnt) - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
					}
					else
					{
						return value = PlayerTotalRecord.gachaWeaponCnt + PlayerTotalRecord.gachaArmorCnt + PlayerTotalRecord.gachaAccCnt;
					}
				}

			case eCondition.GachaWeapon:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = PlayerTotalRecord.gachaWeaponCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.gachaWeaponCnt;
				}

			case eCondition.GachaArmor:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = PlayerTotalRecord.gachaArmorCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.gachaArmorCnt;
				}

			case eCondition.GachaAcc:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = PlayerTotalRecord.gachaAccCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.gachaAccCnt;
				}

			case eCondition.GachaTreasure:
				{
					return value = PlayerTotalRecord.gachaTreasureCnt;
				}

			case eCondition.GachaWeaponLv:
				{
					return value = PlayData.gachaWeaponLv;
				}

			case eCondition.GachaArmorLv:
				{
					return value = PlayData.gachaArmorLv;
				}

			case eCondition.GachaAccLv:
				{
					return value = PlayData.gachaAccLv;
				}

			case eCondition.EnhanceGoldAll:
				{
					// Adds the raw level of the Atk, Hp and Def entries from GetCharStat. Levels
					// 5, 3 and 2 give 10.
					return value = DataHandler.GetCharStat((int)ePlayerPower.Atk).level + DataHandler.GetCharStat((int)ePlayerPower.Hp).level + DataHandler.GetCharStat((int)ePlayerPower.Def).level;
				}

			case eCondition.EnhanceGoldAtk:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = DataHandler.GetCharStat((int)ePlayerPower.Atk).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = DataHandler.GetCharStat((int)ePlayerPower.Atk).level;
				}

			case eCondition.EnhanceGoldHp:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = DataHandler.GetCharStat((int)ePlayerPower.Hp).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = DataHandler.GetCharStat((int)ePlayerPower.Hp).level;
				}

			// Unlike EnhanceGoldAtk, this case applies the repeat subtraction for every
			// contentType. playQuestRepeat[achive.id - 1] is therefore indexed on every call.
			case eCondition.EnhanceGoldAtkCount:
				{
					return value = DataHandler.GetCharStat((int)ePlayerPower.Atk).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}

			case eCondition.EnhanceGoldHpCount:
				{
					return value = DataHandler.GetCharStat((int)ePlayerPower.Hp).level - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}

			case eCondition.EnhancePointAll:
				{
					dicStat = DataHandler.GetCharLvPoints();
					// Keys run from 1 to Count. Each level above 1 counts once.
					for (int i = 1; i <= dicStat.Count; i++)
					{
						// Example: stored levels 1, 4 and 2 add 0 + 3 + 1 = 4.
						totalLv += (dicStat[i].level - 1);
					}

					return totalLv;
				}

			case eCondition.EnhancePointAtk:
				{
					// Returns the raw level of the single entry, without the minus one used by the
					// EnhancePointAll sum.
					return value = DataHandler.GetCharLvPoint((int)ePlayerPower.Atk).level;
				}

			case eCondition.EnhancePointHp:
				{
					return value = DataHandler.GetCharLvPoint((int)ePlayerPower.Hp).level;
				}

			case eCondition.SkillEquip:
				{
					// Passes achive unchanged to isClearAchievements with 0 and returns that
					// result as it comes. ChangeAbility and the equipment-slot cases instead map
					// any positive result to 1.
					return value = isClearAchievements(achive, 0);
				}

			case eCondition.SkillLvAll:
				{
					// Takes the entry at the eSkillType.Property index of the collection that
					// GetSkillTotalLevels returns.
					return value = GetSkillTotalLevels()[(int)eSkillType.Property];
				}

			case eCondition.SkillLvActive:
				{
					for (int n = 0; n < dicSkillActive.Count; n++)
					{
						// Reads keys 1 through Count. A skill counts only when its openLv is at or
						// below the current player level, and each counted skill adds its level
						// minus one.
						if (dicSkillActive[n + 1].openLv <= PlayData.playerLv)
						{
							totalLv += dicSkillActive[n + 1].level - 1;
						}
					}
					return value = totalLv;
				}

			case eCondition.SkillLvPassive:
				{
					for (int n = 0; n < dicSkillPassive.Count; n++)
					{
						// Passive skills have no unlock filter. Every entry from 1 to Count adds
						// its level minus one, so levels 1, 2 and 6 give 0 + 1 + 5 = 6.
						totalLv += dicSkillPassive[n + 1].level - 1;
					}
					return value = totalLv;
				}

			case eCondition.ChangeAbility:
				return value = isClearAchievements(achive, 0) > 0 ? 1 : 0;

			case eCondition.CosHave:
				// The result is 1 when the cloth whose id equals condValue reports have, else 0.
				return value = (DataHandler.GetCosCloth(achive.condValue).have == true) ? 1 : 0;

			case eCondition.CosCnt:
				{
					bufVal = 0;
					// Walks keys 1 through Count and takes each entry's id. It resolves that id
					// again through GetCosCloth and counts those whose have flag is true.
					for (int i = 1; i < dicCosCloth.Count + 1; i++)
					{
						if (DataHandler.GetCosCloth(dicCosCloth[i].id).have == true)
						{
							bufVal += 1;
						}
					}
					return value = bufVal;
				}

			case eCondition.CosSetHave:
				return value = 0;

			case eCondition.CosSetCnt:
				{
					// bufVal is still 0 from its declaration here. The loop counts each set from
					// key 1 to Count for which IsHaveClothSet returns true.
					for (int i = 1; i < dicCosClothSet.Count + 1; i++)
					{
						if (DataHandler.IsHaveClothSet(dicCosClothSet[i].id) == true)
						{

							bufVal += 1;
						}
					}
					return value = bufVal;
				}

			case eCondition.EquipHaveAll:
				// This is an all-or-nothing check across the weapon, armor and accessory groups,
				// made in that order. Each group is tested by isClearAchievements on a freshly
				// built Title nAchivement. The first result at or below zero returns 0 without
				// testing the rest.
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponAll, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorAll, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccAll, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;//무기9 3방어구9 3악세서리9 다 가지고 있다면

			case eCondition.EquipHaveD:
				// This follows the same three-step pattern as EquipHaveAll, using the per-grade
				// weapon, armor and accessory conditions. The D, C, B, A, S, SS and SR cases
				// differ only in which grade conditions they build.
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponD, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorD, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccD, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveC:
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponC, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorC, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccC, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveB:
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponB, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorB, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccB, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveA:
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponA, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorA, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccA, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveS:
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponS, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorS, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccS, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveSS:
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponSS, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorSS, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccSS, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveSR:
				if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveWeaponSR, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveArmorSR, 1, 1), 0) <= 0)
				{
					return 0;
				}
				else if (isClearAchievements(new nAchivement(eContentType.Title, eCondition.EquipHaveAccSR, 1, 1), 0) <= 0)
				{
					return 0;
				}

				return value = 1;

			case eCondition.EquipHaveWeaponAll:
				{
					// Resets bufVal before summing all arrHaveWeapon entries.
					bufVal = 0;
					//7st * 4Lv = 28
					for (int i = 0; i < arrHaveWeapon.Length; i++)
					{
						bufVal += arrHaveWeapon[i];
					}

					// Only the total matters, so the counts may be spread unevenly across grades.
					// A total of 27 still gives 0.
					return value = (bufVal >= 28) ? 1 : 0;
				}

			case eCondition.EquipHaveWeaponD:
				// The D, C, B, A, S, SS and SR cases read arrHaveWeapon indices 0 through 6 in
				// that order. Each needs a count of at least 4 at its index to return 1.
				return value = (arrHaveWeapon[0] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponC:
				return value = (arrHaveWeapon[1] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponB:
				return value = (arrHaveWeapon[2] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponA:
				return value = (arrHaveWeapon[3] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponS:
				return value = (arrHaveWeapon[4] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponSS:
				return value = (arrHaveWeapon[5] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponSR:
				return value = (arrHaveWeapon[6] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorAll:
				{
					bufVal = 0;
					//7st * 3Lv = 21 * 4EA == 84
					foreach (int _h in arrHaveArmor)
					{
						// foreach over a two-dimensional array visits every element in row-major
						// order, so every row and column is summed.
						bufVal += _h;
					}

					return value = (bufVal >= 84) ? 1 : 0;
				}

			case eCondition.EquipHaveArmorD:
				// The second index selects the grade column, using the same 0 to 6 order as the
				// weapon checks. All three rows of that column need at least 4 for the result to
				// be 1.
				return value = (arrHaveArmor[0, 0] >= 4 && arrHaveArmor[1, 0] >= 4 && arrHaveArmor[2, 0] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorC:
				return value = (arrHaveArmor[0, 1] >= 4 && arrHaveArmor[1, 1] >= 4 && arrHaveArmor[2, 1] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorB:
				return value = (arrHaveArmor[0, 2] >= 4 && arrHaveArmor[1, 2] >= 4 && arrHaveArmor[2, 2] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorA:
				return value = (arrHaveArmor[0, 3] >= 4 && arrHaveArmor[1, 3] >= 4 && arrHaveArmor[2, 3] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorS:
				return value = (arrHaveArmor[0, 4] >= 4 && arrHaveArmor[1, 4] >= 4 && arrHaveArmor[2, 4] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorSS:
				return value = (arrHaveArmor[0, 5] >= 4 && arrHaveArmor[1, 5] >= 4 && arrHaveArmor[2, 5] >= 4) ? 1 : 0;

			case eCondition.EquipHaveArmorSR:
				return value = (arrHaveArmor[0, 6] >= 4 && arrHaveArmor[1, 6] >= 4 && arrHaveArmor[2, 6] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccAll:
				{
					// Resets bufVal and sums every element of arrHaveAcc, just as the armor total
					// is summed.
					bufVal = 0;
					//7st * 3Lv == 21 * 4EA == 84
					foreach (int _h in arrHaveAcc)
					{
						bufVal += _h;
					}

					return value = (bufVal >= 84) ? 1 : 0;
				}

			case eCondition.EquipHaveAccD:
				// Accessory grades use the same column order and three-row rule as the armor
				// checks above.
				return value = (arrHaveAcc[0, 0] >= 4 && arrHaveAcc[1, 0] >= 4 && arrHaveAcc[2, 0] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccC:
				return value = (arrHaveAcc[0, 1] >= 4 && arrHaveAcc[1, 1] >= 4 && arrHaveAcc[2, 1] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccB:
				return value = (arrHaveAcc[0, 2] >= 4 && arrHaveAcc[1, 2] >= 4 && arrHaveAcc[2, 2] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccA:
				return value = (arrHaveAcc[0, 3] >= 4 && arrHaveAcc[1, 3] >= 4 && arrHaveAcc[2, 3] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccS:
				return value = (arrHaveAcc[0, 4] >= 4 && arrHaveAcc[1, 4] >= 4 && arrHaveAcc[2, 4] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccSS:
				return value = (arrHaveAcc[0, 5] >= 4 && arrHaveAcc[1, 5] >= 4 && arrHaveAcc[2, 5] >= 4) ? 1 : 0;

			case eCondition.EquipHaveAccSR:
				return value = (arrHaveAcc[0, 6] >= 4 && arrHaveAcc[1, 6] >= 4 && arrHaveAcc[2, 6] >= 4) ? 1 : 0;

			case eCondition.EquipHaveWeaponNOne:
				// The "One" cases use the same indices 0 through 6 as the grade checks but need a
				// count of only 1.
				return value = (arrHaveWeapon[0] >= 1) ? 1 : 0;

			case eCondition.EquipHaveWeaponROne:
				return value = (arrHaveWeapon[1] >= 1) ? 1 : 0;

			case eCondition.EquipHaveWeaponEOne:
				return value = (arrHaveWeapon[2] >= 1) ? 1 : 0;

			case eCondition.EquipHaveWeaponUOne:
				return value = (arrHaveWeapon[3] >= 1) ? 1 : 0;

			case eCondition.EquipHaveWeaponLOne:
				return value = (arrHaveWeapon[4] >= 1) ? 1 : 0;

			case eCondition.EquipHaveWeaponHOne:
				return value = (arrHaveWeapon[5] >= 1) ? 1 : 0;

			case eCondition.EquipHaveWeaponMOne:
				return value = (arrHaveWeapon[6] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarNOne:
				// The Ear cases read only row 0 of arrHaveAcc, using the same column order.
				return value = (arrHaveAcc[0, 0] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarROne:
				return value = (arrHaveAcc[0, 1] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarEOne:
				return value = (arrHaveAcc[0, 2] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarUOne:
				return value = (arrHaveAcc[0, 3] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarLOne:
				return value = (arrHaveAcc[0, 4] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarHOne:
				return value = (arrHaveAcc[0, 5] >= 1) ? 1 : 0;

			case eCondition.EquipHaveEarMOne:
				return value = (arrHaveAcc[0, 6] >= 1) ? 1 : 0;

			case eCondition.DgTryAll:
				// Adds totalTry from the gold, reinforcement-stone, awaken-stone and pet dungeon
				// records. The DgClearAll case adds totalClear from the same four records.
				return value = PlayDgGold.totalTry + PlayDgReinStone.totalTry + PlayDgAwakenStone.totalTry + PlayDgPet.totalTry;

			case eCondition.DgTryGold:
				return value = PlayDgGold.totalTry;

			case eCondition.DgTryEnhance:
				return value = PlayDgReinStone.totalTry;

			case eCondition.DgTryAwaken:
				return value = PlayDgAwakenStone.totalTry;

			case eCondition.DgTryPet:
				return value = PlayDgPet.totalTry;

			case eCondition.DgClearAll:
				return value = PlayDgGold.totalClear + PlayDgReinStone.totalClear + PlayDgAwakenStone.totalClear + PlayDgPet.totalClear;

			case eCondition.DgClearGold:
				return value = PlayDgGold.totalClear;

			case eCondition.DgClearEnhance:
				return value = PlayDgReinStone.totalClear;

			case eCondition.DgClearAwaken:
				return value = PlayDgAwakenStone.totalClear;

			case eCondition.DgClearPet:
				return value = PlayDgPet.totalClear;

			case eCondition.DgStageGold:
				// The dungeon stage cases return lv as stored, without the minus one applied to
				// PlayDgAwaken.lv for PlayerAwaken.
				return value = PlayDgGold.lv;

			case eCondition.DgStageEnhance:
				return value = PlayDgReinStone.lv;

			case eCondition.DgStageAwaken:
				return value = PlayDgAwakenStone.lv;

			case eCondition.DgStagePet:
				return value = PlayDgPet.lv;

			case eCondition.EquipComposeAll:
				if (achive.contentType == eContentType.DailyQuest)
				{
					// DailyQuest sums the three daily compose counters. Every other type sums the
					// lifetime ones, with no repeat subtraction for this combined condition.
					return value = PlayerDailyRecord.composeWeaponCnt + PlayerDailyRecord.composeArmorCnt + PlayerDailyRecord.composeAccCnt;
				}
				else
				{
					return value = PlayerTotalRecord.composeWeaponCnt + PlayerTotalRecord.composeArmorCnt + PlayerTotalRecord.composeAccCnt;
				}

			case eCondition.EquipComposeWeapon:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					// This uses the repeat formula: for example, condValue 10, totalCnt 3 and 35
					// composes give 5.
					return value = PlayerTotalRecord.composeWeaponCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.composeWeaponCnt;
				}

			case eCondition.EquipComposeArmor:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = PlayerTotalRecord.composeArmorCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.composeArmorCnt;
				}

			case eCondition.EquipComposeAcc:
				if (achive.contentType == eContentType.RepeatQuest)
				{
					return value = PlayerTotalRecord.composeAccCnt - (achive.condValue * playQuestRepeat[achive.id - 1].totalCnt);
				}
				else
				{
					return value = PlayerTotalRecord.composeAccCnt;
				}

			case eCondition.EquipLvAll:
				// Adds element 0 of GetGearTotalLevels for seven keys. These are the same keys the
				// Enhance cases below loop over in dicGearEquip, so this total equals the Weapon,
				// Armor and Acc totals combined.
				return value = GetGearTotalLevels(201)[0] + GetGearTotalLevels(211)[0] + GetGearTotalLevels(212)[0] +
							   GetGearTotalLevels(213)[0] + GetGearTotalLevels(221)[0] + GetGearTotalLevels(222)[0] +
							   GetGearTotalLevels(223)[0];

			case eCondition.EquipLvWeapon:
				return value = GetGearTotalLevels(201)[0];

			case eCondition.EquipLvArmor:
				return value = GetGearTotalLevels(211)[0] + GetGearTotalLevels(212)[0] + GetGearTotalLevels(213)[0];

			case eCondition.EquipLvAcc:
				return value = GetGearTotalLevels(221)[0] + GetGearTotalLevels(222)[0] + GetGearTotalLevels(223)[0];

			case eCondition.EquipLvTreasure:
				{

				}
				return value;

			case eCondition.EquipWeapon:
			case eCondition.EquipArmorCape:
			case eCondition.EquipArmorHat:
			case eCondition.EquipArmorShoes:
			case eCondition.EquipAccEar:
			case eCondition.EquipAccNeck:
			case eCondition.EquipAccRing:
				// All seven slot conditions share one branch, which maps any positive
				// isClearAchievements result to 1.
				return value = isClearAchievements(achive, 0) > 0 ? 1 : 0;

			case eCondition.EnhanceGear:
				{

				}
				return value;

			case eCondition.EnhanceWeapon:
				{
					totalLv = 0;
					// Each inner dictionary is read by keys 1 through Count. Only owned items
					// count, each adding its level minus one, so owned items at levels 1, 3 and 5
					// give 0 + 2 + 4 = 6.
					for (int n = 0; n < dicGearEquip[201].Count; n++)
					{
						if (dicGearEquip[201][n + 1].have)
						{
							totalLv += (dicGearEquip[201][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceArmor:
				{
					totalLv = 0;
					// The armor total adds keys 211, 212 and 213 in turn under the owned-only
					// rule. It therefore equals the Cape, Hat and Shoes cases added together.
					for (int n = 0; n < dicGearEquip[211].Count; n++)
					{
						if (dicGearEquip[211][n + 1].have)
						{
							totalLv += (dicGearEquip[211][n + 1].level - 1);
						}
					}

					for (int n = 0; n < dicGearEquip[212].Count; n++)
					{
						if (dicGearEquip[212][n + 1].have)
						{
							totalLv += (dicGearEquip[212][n + 1].level - 1);
						}
					}

					for (int n = 0; n < dicGearEquip[213].Count; n++)
					{
						if (dicGearEquip[213][n + 1].have)
						{
							totalLv += (dicGearEquip[213][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceArmorCape:
				{
					totalLv = 0;
					for (int n = 0; n < dicGearEquip[211].Count; n++)
					{
						if (dicGearEquip[211][n + 1].have)
						{
							totalLv += (dicGearEquip[211][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceArmorHat:
				{
					totalLv = 0;
					for (int n = 0; n < dicGearEquip[212].Count; n++)
					{
						if (dicGearEquip[212][n + 1].have)
						{
							totalLv += (dicGearEquip[212][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceArmorShoes:
				{
					totalLv = 0;
					for (int n = 0; n < dicGearEquip[213].Count; n++)
					{
						if (dicGearEquip[213][n + 1].have)
						{
							totalLv += (dicGearEquip[213][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceAcc:
				{
					totalLv = 0;
					// The accessory total covers keys 221, 222 and 223, so it equals the Ear, Neck
					// and Ring cases added together.
					for (int n = 0; n < dicGearEquip[221].Count; n++)
					{
						if (dicGearEquip[221][n + 1].have)
						{
							totalLv += (dicGearEquip[221][n + 1].level - 1);
						}
					}

					for (int n = 0; n < dicGearEquip[222].Count; n++)
					{
						if (dicGearEquip[222][n + 1].have)
						{
							totalLv += (dicGearEquip[222][n + 1].level - 1);
						}
					}

					for (int n = 0; n < dicGearEquip[223].Count; n++)
					{
						if (dicGearEquip[223][n + 1].have)
						{
							totalLv += (dicGearEquip[223][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceAccEar:
				{
					totalLv = 0;
					for (int n = 0; n < dicGearEquip[221].Count; n++)
					{
						if (dicGearEquip[221][n + 1].have)
						{
							totalLv += (dicGearEquip[221][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceAccNeck:
				{
					totalLv = 0;
					for (int n = 0; n < dicGearEquip[222].Count; n++)
					{
						if (dicGearEquip[222][n + 1].have)
						{
							totalLv += (dicGearEquip[222][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceAccRing:
				{
					totalLv = 0;
					for (int n = 0; n < dicGearEquip[223].Count; n++)
					{
						if (dicGearEquip[223][n + 1].have)
						{
							totalLv += (dicGearEquip[223][n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.EnhanceTreasure:
				{
					totalLv = 0;
					// Treasures use the same owned-only, level-minus-one rule over dicGearTreasure
					// keys 1 through Count.
					for (int n = 0; n < dicGearTreasure.Count; n++)
					{
						if (dicGearTreasure[n + 1].have)
						{
							totalLv += (dicGearTreasure[n + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.PetEnhance:
				{
					// totalLv is still 0 here. Owned pets add their level minus one, and unowned
					// pets add nothing whatever their level.
					for (int i = 0; i < dicPet.Count; i++)
					{
						if (dicPet[i + 1].have)
						{
							totalLv += (dicPet[i + 1].level - 1);
						}
					}

					return value = totalLv;
				}

			case eCondition.PetHave:
				// condValue is used directly as the dicPet key, not as a position in the
				// collection.
				return value = (dicPet[achive.condValue].have == true) ? 1 : 0;

			case eCondition.PetspiritCompose:
				return value = (PlayerTotalRecord.composePetSpirit);

			case eCondition.DailyQuestClear:
				return value = PlayerDailyRecord.clearDailyQuest;

			case eCondition.EquipIcon:
				// The result is 1 only while the currently selected icon equals condValue. The
				// same holds for the title check below, so switching away drops the value back to
				// 0.
				return value = (PlayData.playerIcon == achive.condValue) ? 1 : 0;

			case eCondition.EquipTitle:
				return value = (PlayData.playerTitle == achive.condValue) ? 1 : 0;

			case eCondition.UseDia:
				{

				}
				return value;

			case eCondition.AutoBattle:
				// Reflects the auto-battle state at the moment of the call, not a count.
				return value = (BattleMgr.GetAuto() == true) ? 1 : 0;

			case eCondition.RenameCnt:
				return value = PlayerTotalRecord.renameCnt;

			case eCondition.ActivateADbuff:
				// The result is 1 when any of the attack, experience or gold ad timers is above
				// zero. It is 0 only when all three are at or below zero.
				return value = ((PlayBuff.adTimer[(int)eBattleBuffKind.ATK] <= 0) &&
								(PlayBuff.adTimer[(int)eBattleBuffKind.EXP] <= 0) &&
								(PlayBuff.adTimer[(int)eBattleBuffKind.GOLD] <= 0)) ? 0 : 1;

			case eCondition.ActivateADbuffAtk:
				return value = (PlayBuff.adTimer[(int)eBattleBuffKind.ATK] > 0) ? 1 : 0;

			case eCondition.ActivateADbuffExp:
				return value = (PlayBuff.adTimer[(int)eBattleBuffKind.EXP] > 0) ? 1 : 0;

			case eCondition.ActivateADbuffGold:
				return value = (PlayBuff.adTimer[(int)eBattleBuffKind.GOLD] > 0) ? 1 : 0;

			case eCondition.ADbuffAtkLv:
				// The three buff-level cases return the stored level unchanged.
				return value = PlayBuff.atkLv;

			case eCondition.ADbuffExpLv:
				return value = PlayBuff.expLv;

			case eCondition.ADbuffGoldLv:
				return value = PlayBuff.goldLv;

			case eCondition.Etc:
				{
					// achive.id is the key into sysProfileTitle for Title entries and into
					// sysProfileIcon for Icon entries. Any other content type gives 0.
					if (achive.contentType == eContentType.Title)
					{
						value = (sysProfileTitle[achive.id].have == true) ? 1 : 0;
					}
					else if (achive.contentType == eContentType.Icon)
					{
						value = (sysProfileIcon[achive.id].have == true) ? 1 : 0;
					}
					else
					{
						value = 0;
					}
				}
				return value;

			// Any condition without a case returns -1, which callers can tell apart from a real
			// progress of 0.
			default: return -1;
		}
	}

}

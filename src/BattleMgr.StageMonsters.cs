/*
 * Runs the stage and dungeon fights: it sets each wave's monster stats from the stage or dungeon
 * tables and the current buffs, summons monsters into fixed slices of the monster pool, and moves
 * on when MonsterDie brings the wave count to zero. After the last wave NextWave either clears the
 * stage, choosing the next stage and saving it, or clears the dungeon. Targets for both sides are
 * found in the same pools, stage kills roll gold and chest drops from a shared drop pool, and
 * damage numbers come from two rings of texts.
 */
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using IVDataFormat;
using Sirenix.OdinInspector;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour
{
    /// <summary>
    /// Item id of gold; the stage clear reward and the gold drops both pay it as a credit.
    /// </summary>
    private const int I_GoldId = 1;
    /// <summary>
    /// Normal monsters summoned in each plain dungeon wave.
    /// </summary>
    private const int I_DgSummonCnt = 10;
    private const float F_DamTxtTime = 0.6f;
    static readonly Color CLR_WaveWait = new Color(0.4f, 0.4f, 0.4f);

    /// <summary>
    /// The area whose monster kinds are loaded; -1 means the kinds are not an area's, so the next
    /// load always reads them.
    /// </summary>
    private int iMonArea = -1;
    private int iClearStage;
    /// <summary>
    /// Lower end of the stage ids whose content unlocks are still to be shown.
    /// </summary>
    private int iUnlockStage;
    /// <summary>
    /// Chances per kill out of 1,000,000, as DropItem rolls them.
    /// </summary>
    private int iDropGoldRate;
    private BigInteger biDropGold;
    private int iDropChestRate;
    private int iDropChestId;
    private int iDmgTxt;
    private int iCharDmgTxt;
    /// <summary>
    /// Reused by every GetTargetsInRange call to gather the side's foes without building a new
    /// list.
    /// </summary>
    private List<CreatureBase> listFoes = new List<CreatureBase>();

    #region stage and waves

    private void FailTimeOut()
    {
        // Running out of time counts as a death: the stage plays its death sequence and a dungeon
        // ends as a failure.
        if (battleType == BattleType.Stage)
            seqDieStage.Restart();
        else
            DungeonFail();
    }

    private int GetWaveTotal()
    {
        return DataHandler.GetStage(DataHandler.PlayData.curStage).wave;
    }

    /// <summary>
    /// One capsule for each wave before the last; the last is the boss icon at the end of the bar.
    /// </summary>
    private void SetWaveCapsule(int total)
    {
        for (int i = 0; i < imgWaveCapsule.Length; i++)
        {
            // With 5 waves, capsules 0 to 3 show and the fifth wave is the boss icon.
            imgWaveCapsule[i].gameObject.SetActive(i < total - 1);
        }
        if (battleType == BattleType.Stage)
            SettingBossImage(DataHandler.PlayData.curStage % 100);
        RefreshWave();
    }

    private void RefreshWave()
    {
        // Wave 3 of 5 fills 2/5 = 0.4, counting only the waves already done; with no total the bar
        // stays empty.
        imgBattleWave.fillAmount = iTotalWave > 0 ? (float)(iWave - 1) / iTotalWave : 0f;
        for (int i = 0; i < imgWaveCapsule.Length; i++)
        {
            // Done waves take the progress colour; the arrow marks the current wave while it is
            // not the last, and the boss arrow takes over on the last.
            imgWaveCapsule[i].color = i < iWave - 1 ? Global.CLR_WaveProgress : CLR_WaveWait;
            goWaveCapsuleArrow[i].SetActive(i == iWave - 1 && iWave < iTotalWave);
        }
        goWaveBossArrow.SetActive(iWave >= iTotalWave);
    }

    private void GetStageItemGetPercent()
    {
        dStage row = DataHandler.GetStage(DataHandler.PlayData.curStage);
        iDropGoldRate = row.dropGold;
        // Gold per drop is goldDrop scaled by the gold rate over RateMaxBi, so a rate equal to
        // RateMaxBi leaves it unchanged.
        biDropGold = row.goldDrop * new BigInteger(BuffMgr.Instance.GetGoldDropRate()) / dConst.RateMaxBi;
        // The chest buff adds straight to the chance rather than scaling it.
        iDropChestRate = row.dropChest + (int)BuffMgr.Instance.GetChestDropRate();
        iDropChestId = row.chestId;
    }

    private void SetStageAreaWave(int stage, int wave)
    {
        LoadAreaMonster(stage / 100, false);
        dStage row = DataHandler.GetStage(stage);
        // The decreases are capped at RateMaxBi, so the factor never goes below zero; a decrease
        // of a quarter of RateMaxBi leaves three quarters of the stat.
        BigInteger atkdec = dConst.RateMaxBi - BigInteger.Min(dConst.RateMaxBi, new BigInteger(BuffMgr.Instance.GetEnemyAtkDec()));
        BigInteger hpdec = dConst.RateMaxBi - BigInteger.Min(dConst.RateMaxBi, new BigInteger(BuffMgr.Instance.GetEnemyHpDec()));
        biMonAtk = row.monAtk * atkdec / dConst.RateMaxBi;
        // Health grows by hpInc each wave: wave 3 has monHp + 2 * hpInc before the decrease.
        biMonHp = (row.monHp + row.hpInc * (wave - 1)) * hpdec / dConst.RateMaxBi;
        // Stage 1203 shows as 12-3.
        txtBattleStage.text = FormatString.StringFormat("{0}-{1}", stage / 100, stage % 100);
        RefreshWave();
    }

    private void SetDungeonWave(int level, int wave)
    {
        // GuardianDG and AwakenStoneDG only write the boss slot 0, so it has to exist.
        if (fMonSpeedB == null || fMonSpeedB.Length == 0)
        {
            fMonSpeedB = new float[1];
            iMonGroupB = new int[1];
        }
        SettingDungeonStat(level, DungeonMgr.GetDungeonKind());
        // The speeds and groups are the dungeon's now; the next stage loads its area's again.
        iMonArea = -1;
        RefreshWave();
    }

    /// <summary>
    /// Called once the stage's monsters, monster kinds and waves are set up.
    /// </summary>
    private void NextWave()
    {
        // While waves remain, the next wave's stats are loaded and it is summoned; the stage or
        // dungeon is cleared only after the last wave.
        if (iWave < iTotalWave)
        {
            iWave++;
            if (battleType == BattleType.Stage)
            {
                SetStageAreaWave(DataHandler.PlayData.curStage, iWave);
                SummonMonStage();
            }
            else
            {
                SetDungeonWave(DungeonMgr.GetDungeonLevel(), iWave);
                SummonMonDungeon();
            }
            return;
        }
        if (battleType == BattleType.Stage)
        {
            StageClear();
            return;
        }
        DungeonMgr.SClearDungeon();
        seqDungeonStageArea.Restart();
    }

    /// <summary>
    /// The same stage while repeat is on. The server is told of the clear only when the stage moved
    /// on, since it takes curStage - 1 as the cleared stage.
    /// </summary>
    private void StageClear()
    {
        bClear = true;
        iClearStage = DataHandler.PlayData.curStage;
        DataHandler.AddRecord(eCondition.StageClear, 1);
        int area = iClearStage / 100;
        int stage = iClearStage % 100;
        // Without retry the stage moves on: to the next stage in the area if below stageMax and in
        // the table, otherwise to the first stage of the next area if it exists, otherwise it
        // stays; with stageMax 10, 305 goes to 306 and 310 to 401.
        if (!bRetry)
        {
            if (stage < DataHandler.Const.stageMax && DataHandler.GetStage(iClearStage + 1) != null)
            {
                stage++;
            }
            else if (DataHandler.GetStage((area + 1) * 100 + 1) != null)
            {
                area++;
                stage = 1;
            }
        }
        // bnext is false when staying on the same stage, so nothing is saved then.
        bool bnext = area * 100 + stage != iClearStage;
        SGoToStage(area, stage);
        if (bnext)
            SStageMoveSave(true);
    }

    private void DungeonFail()
    {
        // The fight is paused and skills stopped before the player is sent back to the current
        // stage as a normal battle.
        CreatureBase.SetBattlePause(true);
        StopAllSkill();
        DungeonMgr.OnOffBtnDungeonOut(false);
        int cur = DataHandler.PlayData.curStage;
        SGoToStage(cur / 100, cur % 100);
        ChangeBattleTypeNormal();
        MissionMgr.SOpenMission();
    }

    /// <summary>
    /// The battle's windows start closed; ContentUnlockCheck later opens the unlock windows of the
    /// contents opened by the stages passed since this check.
    /// </summary>
    private void UnlockCheck()
    {
        canvasStageFail.enabled = false;
        CloseSuccessWindow();
        for (int i = 0; i < canvasStageUnlock.Length; i++)
        {
            canvasStageUnlock[i].SetActive(false);
        }
        // Unlocks are shown from the saved clear stage onward, so those passed earlier are not
        // shown again.
        iUnlockStage = DataHandler.PlayData.clearStage;
    }

    private void ContentUnlockCheck(int clearstage)
    {
        isUnlockCheck = false;
        foreach (dStage row in DataHandler.GetStages())
        {
            // A row whose unlock has no window, such as a negative one, opens nothing.
            if (row.unlock < 0 || row.unlock >= canvasStageUnlock.Length)
                continue;
            // Only stages from iUnlockStage up to but not including clearstage count: with 105 and
            // 108 these are 105, 106 and 107. goToContent ends as the last match in table order.
            if (row.id < iUnlockStage || row.id >= clearstage)
                continue;
            canvasStageUnlock[row.unlock].SetActive(true);
            dotUnlock[row.unlock].DOPlay();
            goToContent = row.unlock;
        }
        // Max keeps the lower end from going back if an earlier clear stage is passed.
        iUnlockStage = Mathf.Max(iUnlockStage, clearstage);
    }

    private bool AddStageExpGold()
    {
        dStage row = DataHandler.GetStage(iClearStage);
        // The exp and gold of the cleared stage are scaled by the drop rate buffs over RateMaxBi.
        BigInteger exp = row.exp * new BigInteger(BuffMgr.Instance.GetExpDropRate()) / dConst.RateMaxBi;
        BigInteger gold = row.gold * new BigInteger(BuffMgr.Instance.GetGoldDropRate()) / dConst.RateMaxBi;
        nGoods goods = new nGoods();
        goods.propertyType = (int)eItemType.Credit;
        goods.propertyId = I_GoldId;
        goods.propertyCount = gold;
        DataHandler.AddGoods(new nGoods[] { goods }, DataHandler.Goods, false);
        return DataHandler.AddPlayerExp(exp);
    }

    private void PlayPtcLvUp(Vector3 pos)
    {
        trfLvUpChar.position = pos;
        ptcLvUpChar.gameObject.SetActive(true);
        ptcLvUpChar.Play();
        LevelUpEffectOn();
    }

    /// <summary>
    /// The screen darkens while any skill is casting; breset lifts it at once.
    /// </summary>
    public void SkillFade(bool bfade, bool breset)
    {
        // A counter of casts in progress: two casts make 2, one ending leaves 1 and the fade
        // stays; breset sets it to 0, or to 1 if bfade is also set.
        if (breset)
            iFadeCnt = 0;
        if (bfade)
            iFadeCnt++;
        else if (!breset && iFadeCnt > 0)
            iFadeCnt--;
        srSkillFade.gameObject.SetActive(iFadeCnt > 0);
    }

    #endregion

    #region monsters

    private void InitMonArea(bool bforce)
    {
        LoadAreaMonster(DataHandler.PlayData.curStage / 100, bforce);
    }

    private void LoadAreaMonster(int area, bool bforce)
    {
        // The kinds stay as they are when the area is already loaded, unless forced.
        if (!bforce && iMonArea == area)
            return;
        dAreaMonster row = DataHandler.GetAreaMonster(area);
        LoadKinds(row.monsterNormal, out fMonSpeedN, out iMonGroupN);
        LoadKinds(row.monsterElite, out fMonSpeedE, out iMonGroupE);
        LoadKinds(row.monsterBoss, out fMonSpeedB, out iMonGroupB);
        iMonArea = area;
    }

    private void LoadKinds(int[] ids, out float[] speeds, out int[] groups)
    {
        speeds = new float[ids.Length];
        groups = new int[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            speeds[i] = DataHandler.GetMonsterSpeed(ids[i]);
            groups[i] = DataHandler.GetMonsterGroup(ids[i]);
        }
    }

    /// <summary>
    /// The dungeon's kinds come with its stats (SettingDungeonStat); the field is cleared for them.
    /// </summary>
    private void InitMonDungeon()
    {
        UnsummonMon();
        iMonArea = -1;
    }

    private void SummonMonStage()
    {
        dStage row = DataHandler.GetStage(DataHandler.PlayData.curStage);
        // waveMonCount counts what SummonMon really places, so iMonsterCount can be lower than
        // asked.
        waveMonCount = 0;
        // Waves before the last are normal monsters; the last wave is one boss on the area's last
        // stage number (stageMax) and elites on any other stage, with the boss and elite rates
        // multiplying both stats.
        if (iWave < iTotalWave)
        {
            SummonMon(CreatureBase.eCreatureClass.normal, Mathf.Clamp(row.normalCount, I_SummonMin, I_SummonMax), biMonAtk, biMonHp);
        }
        else if (DataHandler.PlayData.curStage % 100 == DataHandler.Const.stageMax)
        {
            SummonMon(CreatureBase.eCreatureClass.boss, 1, biMonAtk * row.bossRate, biMonHp * row.bossRate);
        }
        else
        {
            SummonMon(CreatureBase.eCreatureClass.elite, Mathf.Clamp(row.eliteCount, I_SummonEliteMin, I_SummonEliteMax), biMonAtk * row.eliteRate, biMonHp * row.eliteRate);
        }
        iMonsterCount = waveMonCount;
    }

    private void SummonMonDungeon()
    {
        DungeonMgr.DungeonKind kind = DungeonMgr.GetDungeonKind();
        waveMonCount = 0;
        // Guardian and awaken-stone dungeons have one boss or big boss per wave; gold and pet
        // dungeons end with a full elite group and a boss; every other wave is ten normal
        // monsters.
        if (kind == DungeonMgr.DungeonKind.GuardianDG)
        {
            SummonMon(CreatureBase.eCreatureClass.boss, 1, biMonAtk, biMonHp);
        }
        else if (kind == DungeonMgr.DungeonKind.AwakenStoneDG)
        {
            SummonMon(CreatureBase.eCreatureClass.bigboss, 1, biMonAtk, biMonHp);
        }
        else if (iWave >= iTotalWave && (kind == DungeonMgr.DungeonKind.GoldDG || kind == DungeonMgr.DungeonKind.PetDG))
        {
            SummonMon(CreatureBase.eCreatureClass.elite, I_SummonEliteMax, biMonAtk, biMonHp);
            SummonMon(CreatureBase.eCreatureClass.boss, 1, biMonAtk, biMonHp);
        }
        else
        {
            SummonMon(CreatureBase.eCreatureClass.normal, I_DgSummonCnt, biMonAtk, biMonHp);
        }
        iMonsterCount = waveMonCount;
    }

    /// <summary>
    /// The monsters stand in groups of ten (V3_AddSummons) around random points on the background.
    /// </summary>
    private void SummonMon(CreatureBase.eCreatureClass cls, int count, BigInteger atk, BigInteger hp)
    {
        int start;
        int end;
        float[] speeds;
        int[] groups;
        float range;
        // Each class has its slice of the pool: normal 0 to 99, elite 100 to 105, boss 106, and
        // any other class from 107 up, using the boss kinds.
        switch (cls)
        {
            case CreatureBase.eCreatureClass.normal:
                start = 0; end = 100; speeds = fMonSpeedN; groups = iMonGroupN; range = F_MonRangeNormal;
                break;
            case CreatureBase.eCreatureClass.elite:
                start = 100; end = 106; speeds = fMonSpeedE; groups = iMonGroupE; range = F_MonRangeElite;
                break;
            case CreatureBase.eCreatureClass.boss:
                start = 106; end = 107; speeds = fMonSpeedB; groups = iMonGroupB; range = F_MonRangeBoss;
                break;
            default:
                start = 107; end = I_ObjMonCnt; speeds = fMonSpeedB; groups = iMonGroupB; range = F_MonRangeBoss;
                break;
        }
        if (speeds == null || speeds.Length == 0)
            return;
        // More than the slice holds is cut: eight elites become six.
        count = Mathf.Min(count, end - start);
        Vector3 center = Vector3.zero;
        for (int i = 0; i < count; i++)
        {
            // A new center comes every V3_AddSummons.Length monsters, and each monster's place in
            // its group is its index modulo that length.
            if (i % V3_AddSummons.Length == 0)
                center = GetSummonCenter();
            // One random index picks both the group and the speed of the same kind.
            int kind = UnityEngine.Random.Range(0, speeds.Length);
            ivMonsters[start + i].Summon(groups[kind], center + V3_AddSummons[i % V3_AddSummons.Length], atk, hp, speeds[kind], range);
            waveMonCount++;
        }
    }

    /// <summary>
    /// A random point on the background, far enough from its edges for a whole group.
    /// </summary>
    private Vector3 GetSummonCenter()
    {
        Vector3 center = colBg.transform.position + colBg.center;
        // The margins of 4.5 and 3 keep a group inside; a background smaller than twice them puts
        // every center at its middle.
        float fx = Mathf.Max(0f, colBg.size.x / 2f - 4.5f);
        float fy = Mathf.Max(0f, colBg.size.y / 2f - 3f);
        return new Vector3(center.x + UnityEngine.Random.Range(-fx, fx), center.y + UnityEngine.Random.Range(-fy, fy), 0f);
    }

    private void UnsummonMon()
    {
        for (int i = 0; i < ivMonsters.Length; i++)
        {
            ivMonsters[i].Unsummon();
        }
        // The field is empty, so the wave counter starts again at zero.
        waveMonCount = 0;
    }

    public void MonsterDie(IVMonster mon)
    {
        DataHandler.AddRecord(eCondition.MonsterCnt, 1);
        // The mission panel follows the kills while its mission counts them.
        dMission mission = DataHandler.GetQuestMission(DataHandler.GetTotalRecord().missionLv);
        if (mission != null && mission.condType == eCondition.MonsterCnt)
            MissionMgr.SSetMissionMonCnt();
        // Drops come only from stage kills.
        if (battleType == BattleType.Stage)
            DropItem(mon.transform.position);
        waveMonCount--;
        // The last kill of the wave brings on the next wave or the clear.
        if (waveMonCount <= 0)
            NextWave();
    }

    public void CharDie(bool bfriendly)
    {
        // In PvP either character's death ends the match; elsewhere only the player's death
        // counts, failing the stage or dungeon.
        if (battleType == BattleType.Pvp)
        {
            EndPvp();
            return;
        }
        if (!bfriendly)
            return;
        if (battleType == BattleType.Stage)
            seqDieStage.Restart();
        else
            DungeonFail();
    }

    #endregion

    #region targets

    public CreatureBase GetTarget(bool bfriendly, Vector3 pos)
    {
        // Monsters and the enemy always go for the player character; the player's side takes the
        // PvP enemy, or otherwise the nearest living monster by distance in x and y, or null if
        // none lives.
        if (!bfriendly)
            return ivChar.IsAlive() ? ivChar : null;
        if (battleType == BattleType.Pvp)
            return ivCharEnemy.IsAlive() ? ivCharEnemy : null;
        CreatureBase target = null;
        float fmin = float.MaxValue;
        for (int i = 0; i < ivMonsters.Length; i++)
        {
            if (!ivMonsters[i].IsAlive())
                continue;
            float fdist = Vector2.Distance(pos, trfMonsters[i].position);
            if (fdist < fmin)
            {
                fmin = fdist;
                target = ivMonsters[i];
            }
        }
        return target;
    }

    public void GetTargetsInRange(bool bfriendly, Vector3 center, float range, List<CreatureBase> list)
    {
        list.Clear();
        listFoes.Clear();
        if (!bfriendly)
            listFoes.Add(ivChar);
        else if (battleType == BattleType.Pvp)
            listFoes.Add(ivCharEnemy);
        else
            listFoes.AddRange(ivMonsters);
        for (int i = 0; i < listFoes.Count; i++)
        {
            // Distance is measured in x and y only, and the range is inclusive.
            if (listFoes[i].IsAlive() && Vector2.Distance(center, listFoes[i].transform.position) <= range)
                list.Add(listFoes[i]);
        }
    }

    /// <summary>
    /// A foe of the side by index: a monster's pool index, or -1 for the foe character.
    /// </summary>
    public CreatureBase GetFoe(bool bfriendly, int itarget)
    {
        // Any negative index means the character on the other side; an index past the pool gives
        // null.
        if (itarget < 0)
            return bfriendly ? ivCharEnemy : ivChar;
        if (itarget >= ivMonsters.Length)
            return null;
        return ivMonsters[itarget];
    }

    /// <summary>
    /// The player's skill an effect belongs to: the key it is kept under; -1 for the enemy's.
    /// </summary>
    public int GetSkillId(IVSkill skill)
    {
        // A linear search of dicIvSkill by value.
        foreach (KeyValuePair<int, IVSkill> pair in dicIvSkill)
        {
            if (pair.Value == skill)
                return pair.Key;
        }
        return -1;
    }

    public static IVCharacter SGetOwner(CreatureBase follower, out int islot)
    {
        // islot is the pet's slot index; guardians and a miss leave 0. The player side is searched
        // before the enemy side.
        islot = 0;
        if (curMgr == null)
            return null;
        for (int i = 0; i < curMgr.ivPets.Length; i++)
        {
            if (curMgr.ivPets[i] == follower)
            {
                islot = i;
                return curMgr.ivChar;
            }
        }
        for (int i = 0; i < curMgr.ivPetsEnemy.Length; i++)
        {
            if (curMgr.ivPetsEnemy[i] == follower)
            {
                islot = i;
                return curMgr.ivCharEnemy;
            }
        }
        if (curMgr.ivGuardian == follower)
            return curMgr.ivChar;
        if (curMgr.ivGuardianEnemy == follower)
            return curMgr.ivCharEnemy;
        return null;
    }

    #endregion

    #region drops and damage texts

    private void DropItem(Vector3 pos)
    {
        // Each roll is out of 1,000,000, so a rate of 50,000 drops 5% of the time; gold also needs
        // a positive amount.
        if (UnityEngine.Random.Range(0, 1000000) < iDropGoldRate && biDropGold > 0)
        {
            nGoods gold = new nGoods();
            gold.propertyType = (int)eItemType.Credit;
            gold.propertyId = I_GoldId;
            gold.propertyCount = biDropGold;
            SpawnDrop(DropItemKind.Gold, gold, pos);
        }
        if (UnityEngine.Random.Range(0, 1000000) < iDropChestRate)
        {
            nGoods chest = new nGoods();
            chest.propertyType = (int)eItemType.Chest;
            chest.propertyId = iDropChestId;
            chest.propertyCount = 1;
            SpawnDrop(DropItemKind.Box, chest, pos);
        }
    }

    /// <summary>
    /// The pool is used round; a drop still flying keeps its slot.
    /// </summary>
    private void SpawnDrop(DropItemKind kind, nGoods goods, Vector3 pos)
    {
        for (int i = 0; i < dropItemPool.Length; i++)
        {
            // The search starts at dropItemPoolCountNow and wraps: in a pool of 20 starting at 18
            // with 18 busy, slot 19 is used and the next search starts at 0. With every slot busy
            // the drop is lost and not counted.
            int idx = (dropItemPoolCountNow + i) % dropItemPool.Length;
            if (dropItemPool[idx].IsDrop())
                continue;
            dropItemPool[idx].SetDrop(goods, pos, trfChar);
            dropItemPoolCountNow = (idx + 1) % dropItemPool.Length;
            dropItemCount[(int)kind]++;
            return;
        }
    }

    /// <summary>
    /// Before PvP: the stage clear is not rewarded and the drops still flying are taken away.
    /// </summary>
    private void NoReward()
    {
        // Flying drops are cancelled and the drop counts set to zero.
        bClear = false;
        for (int i = 0; i < dropItemPool.Length; i++)
        {
            if (dropItemPool[i].IsDrop())
                dropItemPool[i].CancelDrop();
        }
        for (int i = 0; i < dropItemCount.Length; i++)
        {
            dropItemCount[i] = 0;
        }
    }

    public void ShowDamage(CreatureBase target, BigInteger dmg, bool bcrt)
    {
        // Texts for the player character come from their own ring; all others, the PvP enemy too,
        // share the second. Each ring reuses its oldest text after I_ObjDamCnt hits.
        bool bchar = target.GetClass() == CreatureBase.eCreatureClass.character;
        int idx;
        RectTransform trfparent;
        if (bchar)
        {
            idx = iCharDmgTxt;
            iCharDmgTxt = (iCharDmgTxt + 1) % I_ObjDamCnt;
            trfparent = trfCharDamages;
        }
        else
        {
            idx = iDmgTxt;
            iDmgTxt = (iDmgTxt + 1) % I_ObjDamCnt;
            trfparent = trfDamages;
        }
        GameObject go = bchar ? goCharDmgTxts[idx] : goDmgTxts[idx];
        RectTransform trf = bchar ? trfCharDmgTxts[idx] : trfDmgTxts[idx];
        TMPro.TextMeshProUGUI txt = bchar ? txtCharDmgTxts[idx] : txtDmgTxts[idx];
        DOTweenAnimation dta = bchar ? dtaCharDmgTxts[idx] : dtaDmgTxts[idx];

        float fy;
        // How far the number is raised above the target depends on the target's class.
        switch (target.GetClass())
        {
            case CreatureBase.eCreatureClass.character:
            case CreatureBase.eCreatureClass.charEnemy:
                fy = F_AddYCharDam;
                break;
            case CreatureBase.eCreatureClass.elite:
                fy = F_AddYEliteDam;
                break;
            case CreatureBase.eCreatureClass.boss:
            case CreatureBase.eCreatureClass.bigboss:
                fy = F_AddYBossDam;
                break;
            default:
                fy = F_AddYNormalDam;
                break;
        }
        // The raised world point goes to screen space through the main camera, then into the
        // parent's local space through the UI camera.
        Vector2 vecscreen = camMain.WorldToScreenPoint(target.transform.position + Vector3.up * fy);
        Vector2 vecanchor;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(trfparent, vecscreen, camUI, out vecanchor);
        trf.localPosition = vecanchor;
        txt.text = FormatString.BigIntString1(dmg);
        txt.color = bchar ? CLR_CharDam : (bcrt ? CLR_DamCritical : CLR_DamNormal);
        txt.fontSize = bcrt ? F_DamCritical : F_DamNormal;
        go.SetActive(true);
        dta.DOPlay();
        // The text is hidden on its own timer, whatever the tween is doing.
        DOTween.Sequence()
            .AppendInterval(F_DamTxtTime)
            .AppendCallback(() => go.SetActive(false));
    }

    public void PlayNormalAttack()
    {
        if (SoundMgr.EfcOn)
            asNormalAttack.Play();
    }

    #endregion
}

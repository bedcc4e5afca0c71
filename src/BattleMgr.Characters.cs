/*
 * Part of the battle manager that sets dungeon monster stats, moves between stages and saves a
 * cleared stage to the server, faces pets and guardians, loads costumes for the player and enemy
 * characters, runs skill preset slots with their cooldowns, toggles auto skills, and swaps the
 * background, lights and talk box. The static S-prefixed methods forward to the instance in
 * curMgr, so curMgr must be set before they are called. Each costume load adds one to I_InitCos
 * and its completion callback subtracts one, so the counter tracks loads still pending.
 * SetSkillPreset fills the slot arrays and the key-to-slot map that UseSkill, RecalcSkillCool and
 * SetSkillUi rely on.
 */
using System.Collections.Generic;
using System.Collections;
using Firebase.Extensions;
using IVDataFormat;
using IVServerFormat;
using Sirenix.OdinInspector;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;
using UnityEngine.UI;
using DG.Tweening;
using AnimationState = Spine.AnimationState;
using BigInteger = System.Numerics.BigInteger;
using Debug = UnityEngine.Debug;

public partial class BattleMgr : SerializedMonoBehaviour
{
    #region transform
    /// <summary>
    /// Difficulty rows are read at index level - 1, so level is 1-based and 0 would index out of
    /// range. In the enhance stone dungeon, monsters deal no attack and HP grows with the current
    /// iWave, so iWave must be set before this call: monHp 1000, hpInc 200 and iWave 3 give 1000 +
    /// 600 = 1600.
    /// </summary>
    public void SettingDungeonStat(int level, DungeonMgr.DungeonKind type)
    {
        if (type != DungeonMgr.DungeonKind.EnhanceStoneDG)
        {
            biMonAtk = DataHandler.GetDungeonTypeInfo(type).diffs[level - 1].monAtk;
            biMonHp = DataHandler.GetDungeonTypeInfo(type).diffs[level - 1].monHp;
            
        }
        else
        {
            biMonAtk = 0;
            biMonHp = DataHandler.GetDungeonTypeInfo(type).diffs[level - 1].monHp +
                       DataHandler.GetDungeonTypeInfo(type).diffs[level - 1].hpInc * iWave;
        }
        // Gold and pet dungeons rebuild the epic and boss speed and group arrays to match their
        // monster lists. Guardian and awaken stone dungeons write only boss slot 0, from the first
        // normal monster, into the existing boss arrays, which must already hold at least one
        // element. Every other kind leaves the epic and boss arrays as they were.
        switch (type)
        {
            case DungeonMgr.DungeonKind.GoldDG:
            case DungeonMgr.DungeonKind.PetDG:
                fMonSpeedE = new float[DataHandler.GetDungeonTypeInfo(type).monsterEpic.Length];
                fMonSpeedB = new float[DataHandler.GetDungeonTypeInfo(type).monsterBoss.Length];
                iMonGroupE = new int[DataHandler.GetDungeonTypeInfo(type).monsterEpic.Length];
                iMonGroupB = new int[DataHandler.GetDungeonTypeInfo(type).monsterBoss.Length];
                for (int i = 0; i < DataHandler.GetDungeonTypeInfo(type).monsterEpic.Length; i++)
                {
                    fMonSpeedE[i] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterEpic[i]);
                    iMonGroupE[i] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterEpic[i]);
                }

                for (int i = 0; i < DataHandler.GetDungeonTypeInfo(type).monsterBoss.Length; i++)
                {
                    fMonSpeedB[i] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterBoss[i]);
                    iMonGroupB[i] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterBoss[i]);
                }
                break;
            case DungeonMgr.DungeonKind.GuardianDG:
            case DungeonMgr.DungeonKind.AwakenStoneDG:
                fMonSpeedB[0] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterNormal[0]);
                iMonGroupB[0] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterNormal[0]);
        
                break;
        }

        // The normal monster arrays are rebuilt for every dungeon kind.
        fMonSpeedN = new float[DataHandler.GetDungeonTypeInfo(type).monsterNormal.Length];
        iMonGroupN = new int[DataHandler.GetDungeonTypeInfo(type).monsterNormal.Length];
        for (int i = 0; i < DataHandler.GetDungeonTypeInfo(type).monsterNormal.Length; i++)
        {
            fMonSpeedN[i] = DataHandler.GetMonsterSpeed(DataHandler.GetDungeonTypeInfo(type).monsterNormal[i]);
            iMonGroupN[i] = DataHandler.GetMonsterGroup(DataHandler.GetDungeonTypeInfo(type).monsterNormal[i]);
        }
    }
     
    public void SettingBossImage(int stage)
    {
        // Only the last stage, equal to stageMax, shows the boss sprite; every earlier stage shows
        // the elite sprite.
        if (stage == DataHandler.Const.stageMax)
        {
            imgWaveBoss.sprite = sprBoss;
        }
        else
        {
            imgWaveBoss.sprite = sprBossElite;
        }
    }
    public void BtnRetry()
    {
        // The new repeat state updates the button, is stored in PlayData.stageRepeat and saved,
        // and then a two-second toast tells the player which mode is on.
        bRetry = !bRetry;
        SetRetry();
        DataHandler.PlayData.stageRepeat = bRetry;
        DataHandler.PlayData.Save();
        if (bRetry)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("btn_repeat_alarm"), 2f, 1);
        }
        else
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("btn_progress_alarm"), 2f, 1);
        }
    }
    private void SetRetry()
    {
        if (bRetry)
        {
            imgBattleRetry.sprite = sprBattleRetry;
            txtRetry.text = LocalizationText.GetText("all_repeat");
        }
        else
        {
            imgBattleRetry.sprite = sprBattleGo;
            txtRetry.text = LocalizationText.GetText("all_break");
        }
        
    }

    public static bool SGoToStage(int iarea, int istage)
    {
        // Stages are numbered area * 100 + stage, so curStage 305 is area 3, and a move to area 4
        // counts as an area change. Coming from any battle type other than Stage always counts as
        // an area change.
        int prevArea = DataHandler.PlayData.curStage / 100;
        curMgr.bChangeArea = prevArea != iarea;
        if (curMgr.battleType != BattleType.Stage)
        {
            curMgr.battleType = BattleType.Stage;
            curMgr.bChangeArea = true;
        }
        // Battle is paused before the stage data changes, so creatures do not act on the stage
        // being left.
        CreatureBase.SetBattlePause(true);
        DataHandler.GoToStage(iarea, istage);
        // With isClear false, AStageMoveSave only builds stageData and posts nothing.
        curMgr.AStageMoveSave(false);

        // Any transition sequence still playing is paused, so only the restarted one below runs.
        if (curMgr.seqStartStage.IsPlaying())
            curMgr.seqStartStage.Pause();
        if (curMgr.seqDieStage.IsPlaying())
            curMgr.seqDieStage.Pause();
        if (curMgr.seqChangeStage.IsPlaying())
            curMgr.seqChangeStage.Pause();
        if (curMgr.seqChangeArea.IsPlaying())
            curMgr.seqChangeArea.Pause();
        
        if (curMgr.bChangeArea)
            curMgr.seqChangeArea.Restart();
        else
            curMgr.seqChangeStage.Restart();

        // Always returns true.
        return true;
    }

    public static void SStageMoveSave(bool isClear)
    {
        curMgr.AStageMoveSave(isClear);
    }

    private void AStageMoveSave(bool isClear)
    {
        // The request holds stageData until the success or failure callback clears it. Only a
        // clear is posted, with curStage lowered by one: a current stage of 305 is sent as 304.
        stageData = new nStageRequest();
        stageData.curStage = DataHandler.PlayData.curStage;
        stageData.clearStage = DataHandler.PlayData.clearStage;
        stageData.isClear = isClear;
        if (isClear)
        {
            stageData.curStage -= 1;
            SvConnectManager.Instance.RequestSvPost(false, 0, UrlApi.GetUrl("user/stage"),
                typeof(nStageReturn), AStageMoveSaveSucc,
                AStageMoveSaveFail, stageData, false);
        }
    }

    private void AStageMoveSaveFail(SvError error, object request)
    {
        stageData = null;
    }

    private void AStageMoveSaveSucc(object result, object request)
    {
        // A result that is not an nStageReturn takes the failure path, which only drops the
        // pending request.
        if (!(result is nStageReturn))
        {
            AStageMoveSaveFail(new SvError(eErrorCode.NULL_OR_EMPTY), request);
            return;
        }
        
        // Once the server accepts the save, isUnlockCheck is raised and the play data is saved
        // locally.
        isUnlockCheck = true;
        stageData = null;
        
        DataHandler.PlayData.Save();
    }

    public static void SSetPet(int presetindex)
    {
        // Each pet slot gets the id in the same column of the chosen preset row, so the row needs
        // at least ivPets.Length entries.
        for (int i = 0; i < curMgr.ivPets.Length; i++)
        {
            int id = DataHandler.PlayData.petPresets[presetindex][i];
            curMgr.ivPets[i].SetPet(id);
        }
    }
    public static void SSetPetFront(bool bfriendly, bool bfrontright)
    {
        // SetFront is applied to every friendly pet or every enemy pet, depending on bfriendly.
        if (bfriendly)
        {
            for (int i = 0; i < curMgr.ivPets.Length; i++)
            {
                curMgr.ivPets[i].SetFront(bfrontright);
            }
        }
        else
        {
            for (int i = 0; i < curMgr.ivPetsEnemy.Length; i++)
            {
                curMgr.ivPetsEnemy[i].SetFront(bfrontright);
            }
        }
    }
    public static void SChangePetFront(bool bfriendly, bool bfrontright)
    {
        // Same split by side as SSetPetFront, but through ChangeFront.
        if (bfriendly)
        {
            for (int i = 0; i < curMgr.ivPets.Length; i++)
            {
                curMgr.ivPets[i].ChangeFront(bfrontright);
            }
        }
        else
        {
            for (int i = 0; i < curMgr.ivPetsEnemy.Length; i++)
            {
                curMgr.ivPetsEnemy[i].ChangeFront(bfrontright);
            }
        }
    }


    public static void SinitIVGuardian()
    {
        curMgr.ivGuardian.Init();
    }

    public static void SSetGuardian()
    {
        // Only guardian 1 is read; when it is null the guardian is left unchanged.
        if (DataHandler.GetPlayGuardian(1) != null)
        {
            int lv = DataHandler.GetPlayGuardian(1).lv;
            Debug.Log(lv);
            curMgr.ivGuardian.SetGuardian(lv);
        }
    }

    public static void SSetGuardianFront(bool bfriendly, bool bfrontright)
    {
        // Faces either the friendly or the enemy guardian.
        if (bfriendly)
        {
            curMgr.ivGuardian.SetFront(bfrontright);
        }
        else
        {
            curMgr.ivGuardianEnemy.SetFront(bfrontright);
        }
    }
    public static void SChangeGuardianFront(bool bfriendly, bool bfrontright)
    {
        if (bfriendly)
        {
            curMgr.ivGuardian.ChangeFront(bfrontright);
        }
        else
        {
            curMgr.ivGuardianEnemy.ChangeFront(bfrontright);
        }
    }
    #endregion


    public static void SSetCharCostume()
    {
        // Does nothing when no manager is active.
        if(curMgr != null)
            curMgr.SetCharCostume();
    }

    public void TestCosLog()
    {
        // Shows a popup with three lines: the cloth id and loaded texture name (or "null"), the
        // loader's info for that id, and the character's own costume info.
        string strCloth = FormatString.CombineAllString(iCosCloth.ToString(), "/", tx2dCloth == null ? "null" : tx2dCloth.name);
        string strLoad = AddressableMgr.GetCosInfo(iCosCloth);
        string strChar = ivChar.GetCosInfo();
        GameUIMgr.SOpenPopup1Button(FormatString.CombineAllString(strCloth, "\n", strLoad, "\n", strChar), null);
    }

    private void SetCharCostume()
    {
        // Colors are applied at once; weapon and outfit are reloaded only when their id differs
        // from the cached iCosWp or iCosCloth.
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));
        int iwp = DataHandler.PlayCostume.weaponId;
        if (iwp != iCosWp)
        {
            // The counter is raised before the async load and lowered in ALoadWeaponComp. The new
            // skin is requested before the previous id is released.
            I_InitCos += 1;
            int prevWp = iCosWp;
            iCosWp = iwp;
            AddressableMgr.LoadWeaponSpine(iCosWp, ALoadWeaponComp);
            AddressableMgr.LoadWeaponAdd(iCosWp);
            AddressableMgr.ReleaseWeaponSpine(prevWp);
            AddressableMgr.ReleaseWeaponSpine(prevWp);
        }
        
        int icloth = DataHandler.PlayCostume.outfitId;
        if (icloth != iCosCloth)
        {
            // Same counting as the weapon; ALoadClothComp lowers the counter when the texture
            // arrives.
            I_InitCos += 1;
            int prevCloth = iCosCloth;
            iCosCloth = icloth;
            AddressableMgr.LoadClothSpine(iCosCloth, ALoadClothComp);
            AddressableMgr.LoadClothAdd(iCosCloth);
            AddressableMgr.ReleaseClothSpine(prevCloth);
            AddressableMgr.ReleaseClothSpine(prevCloth);
            // Applies the held texture through RefreshCharCloth, or requests it at once when none
            // is held.
            SRefreshCharCloth();
        }
        
    }

    public static void SRefreshCharCloth()
    {
        curMgr.RefreshCharCloth();
    }

    private void RefreshCharCloth()
    {
        // With no texture held, an immediate load is requested, counted in I_InitCos like the
        // others.
        if (tx2dCloth == null)
        {
            I_InitCos += 1;
            AddressableMgr.LoadClothSpineSoon(iCosCloth, ALoadClothComp);
        }
        else
        {
            ivChar.SetCostume(tx2dCloth);
        }
    }

    public static void SSetEnemyCostume(int iwp, int icloth, int ihair, int itop, int ieye)
    {
        if(curMgr != null)
            curMgr.SetEnemyCostume(iwp, icloth, ihair, itop, ieye);
    }
    private void SetEnemyCostume(int iwp, int icloth, int ihair, int itop, int ieye)
    {
        // The enemy color ids are stored so ALoadWeaponEnemyComp can reapply them after a new skin
        // arrives. Unlike the player path, no extra weapon or cloth assets are loaded.
        iCosHairEnemy = ihair;
        iCosTopEnemy = itop;
        iCosEyeEnemy = ieye;
        
        ivCharEnemy.SetHairColor(DataHandler.GetColor(iCosHairEnemy));
        ivCharEnemy.SetTopColor(DataHandler.GetColor(iCosTopEnemy));
        ivCharEnemy.SetEyeColor(DataHandler.GetColor(iCosEyeEnemy));

        if (iwp != iCosWpEnemy)
        {
            I_InitCos += 1;
            int prevWp = iCosWpEnemy;
            iCosWpEnemy = iwp;
            AddressableMgr.LoadWeaponSpine(iCosWpEnemy, ALoadWeaponEnemyComp);
            AddressableMgr.ReleaseWeaponSpine(prevWp);
        }

        if (icloth != iCosClothEnemy)
        {
            I_InitCos += 1;
            int prevCloth = iCosClothEnemy;
            iCosClothEnemy = icloth;
            AddressableMgr.LoadClothSpine(iCosClothEnemy, ALoadClothEnemyComp);
            AddressableMgr.ReleaseClothSpine(prevCloth);
        }
    }

    private void ResetEnemyCostume()
    {
        // Releases both enemy assets and sets every id to -1, so the next SetEnemyCostume treats
        // any other id as a change and reloads it.
        AddressableMgr.ReleaseWeaponSpine(iCosWpEnemy);
        AddressableMgr.ReleaseClothSpine(iCosClothEnemy);
        iCosHairEnemy = -1;
        iCosTopEnemy = -1;
        iCosEyeEnemy = -1;
        iCosWpEnemy = -1;
        iCosClothEnemy = -1;
    }

    private void ALoadClothComp(Texture2D obj)
    {
        // A null texture keeps the previous one, but the counter is still lowered so the pending
        // count settles.
        if (obj != null)
        {
            tx2dCloth = obj;
            ivChar.SetCostume(tx2dCloth);
        }
        I_InitCos -= 1;
    }
    private void ALoadWeaponComp(Skin obj)
    {
        // After the skin is set, the held outfit texture and the costume colors are applied again,
        // so the character keeps its current look with the new weapon.
        ivChar.SetWeapon(obj);
        if (tx2dCloth != null)
        {
            ivChar.SetCostume(tx2dCloth);
        }
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));
        I_InitCos -= 1;
    }
    private void ALoadClothEnemyComp(Texture2D obj)
    {
        // The enemy texture is stored and applied even when null.
        tx2dClothEnemy = obj;
        ivCharEnemy.SetCostume(tx2dClothEnemy);
        I_InitCos -= 1;
    }
    private void ALoadWeaponEnemyComp(Skin obj)
    {
        ivCharEnemy.SetWeapon(obj);
        if (tx2dClothEnemy != null)
        {
            ivCharEnemy.SetCostume(tx2dClothEnemy);
        }
        ivCharEnemy.InitColor();
        ivCharEnemy.SetHairColor(DataHandler.GetColor(iCosHairEnemy));
        ivCharEnemy.SetTopColor(DataHandler.GetColor(iCosTopEnemy));
        ivCharEnemy.SetEyeColor(DataHandler.GetColor(iCosEyeEnemy));
        I_InitCos -= 1;
    }

    private void StopAllSkill()
    {
        // Stops each skill, player's and enemy's.
        foreach (var kv in dicIvSkill)
        {
            kv.Value.StopSkill();
        }
        foreach (var kv in dicIvSkillEnemy)
        {
            kv.Value.StopSkill();
        }
    }

    #region skill use

    public void UseButtonSkill(int key)
    {
        // key is a slot index here; an empty slot (-1) is ignored. Otherwise the skill is queued
        // on the character and recorded as the last one used.
        if (iSkillIds[key] == -1)
        {
            return;
        }
        ivChar.AddSkillAvail(iSkillIds[key]);
        iUseSkillid = iSkillIds[key];
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static int GetUseSkillid()
    {
        return curMgr.iUseSkillid;
    }
    
    public int UseSkill(bool bfriendly, int key, Transform trfuse, int itarget, Transform trftarget, float fcrtdam, int icrtrate, BigInteger biatk)
    {
        // Returns 0 while battle is paused, -1 when the skill cannot fire (no slot, empty slot,
        // still cooling, or no IVSkill for the key) and 1 once it starts.
        if (CreatureBase.GetBattlePause())
        {
            return 0;
        }
        int idx = GetSkillPresetIndex(bfriendly, key);
        if (bfriendly)
        {
            if (idx < 0 || idx >= iSkillIds.Length) return -1;
            if (iSkillIds[idx] < 0) return -1;
            if (fSkillTicks[idx] > 0f) return -1;
            if (dicIvSkill.ContainsKey(key) == false) return -1;
            IVSkill ivs = dicIvSkill[key];
            dSkillActive sk = DataHandler.GetSkillActive(key);
            // Damage is (atkValue + atkValueInc * (level - 1)) * skill damage buff / 1,000,000,
            // truncated to an integer, times biatk, and divided again by 1,000,000 when passed on.
            // For example 1,500,000 + 100,000 * 2 = 1,700,000, times a buff of 2,000,000 /
            // 1,000,000 gives 3,400,000; times biatk 500 gives 1,700,000,000, which is passed as
            // 1700.
            BigInteger realDam =  new BigInteger((sk.atkValue + sk.atkValueInc * (sk.level - 1)) *
                BuffMgr.Instance.GetSkillDamage() / 1000000f);
            realDam *= biatk;
            if (sk.debuffType != eSkillDebuff.None)
            {
                BigInteger debdam = (BigInteger)(sk.debuffValue + sk.debuffValueInc * (sk.level - 1));
                // Only damage-per-second debuffs scale with attack, by biatk * value / RateMaxBi;
                // other debuff types pass the raw value.
                if (sk.debuffType == eSkillDebuff.DamageSec)
                    debdam = biatk * debdam / dConst.RateMaxBi;
                ivs.SetDebuff(debdam, sk.debuffTime);
            }
            ivs.StartSkill(bfriendly, fcrtdam, icrtrate, realDam / 1000000, trfuse, trftarget, itarget, ivChar.GetisFront());
            // The cooldown restarts at its full length and the slot cover is redrawn.
            fSkillTicks[idx] = fSkillTimes[idx];
            SetSkillUi(idx);
            if (UnityEngine.Random.Range(0, 5) == 0)
            {
                iTalkChar = 2;
                ShowTalkBox();
            }
        }
        else
        {
            // Enemy skills take level, damage buff and cooldown from specEnemy instead of play
            // data and touch no UI.
            if (idx < 0 || specEnemy.skillPreset[idx] < 0) return -1;
            if (fSkillEnemyTicks[idx] > 0f) return -1;
            if (dicIvSkillEnemy.ContainsKey(key) == false) return -1;
            IVSkill ivs = dicIvSkillEnemy[key];
            dSkillActive sk = DataHandler.GetSkillActive(key);
            BigInteger realDam =  new BigInteger((sk.atkValue + sk.atkValueInc * (specEnemy.skillLv[idx] - 1)) * specEnemy.skillDamage / 1000000f);
            realDam *= biatk;
            if (sk.debuffType != eSkillDebuff.None)
            {
                BigInteger debdam = (BigInteger)(sk.debuffValue + sk.debuffValueInc * (specEnemy.skillLv[idx] - 1));
                if (sk.debuffType == eSkillDebuff.DamageSec)
                    debdam = biatk * debdam / dConst.RateMaxBi;
                ivs.SetDebuff(debdam, sk.debuffTime);
            }
            ivs.StartSkill(bfriendly, fcrtdam, icrtrate, realDam / 1000000, trfuse, trftarget, itarget, ivCharEnemy.GetisFront());
            fSkillEnemyTicks[idx] = specEnemy.skillCool[idx];
        }
        return 1;
    }

    public float GetSkillRange(int id)
    {
        // id must be a key of dicIvSkill; SGetSkillRange returns 0 for unknown keys instead. The
        // found skill is also kept in curSkill.
        curSkill = dicIvSkill[id];
        return curSkill.GetRange();
    }
    
    #endregion

    #region skill UI use

    private void SetSkillUi(int index)
    {
        // While cooling, the cover shows the remaining fraction and whole seconds rounded up: 3.2
        // of 10 seconds gives fill 0.32 and "4". The button is disabled only when the cover first
        // appears.
        if (fSkillTicks[index] > 0f)
        {
            if (imgSkillCovers[index].gameObject.activeSelf == false)
            {
                btnSkills[index].interactable = false;
                imgSkillCovers[index].gameObject.SetActive(true);
            }
            imgSkillCovers[index].fillAmount = fSkillTicks[index] / fSkillTimes[index];
            txtSkills[index].text = Mathf.CeilToInt(fSkillTicks[index]).ToString();
        }
        else
        {
            // When cooling ends, the cover is hidden once and the button is re-enabled only if
            // auto skill is off.
            if (imgSkillCovers[index].gameObject.activeSelf)
            {
                btnSkills[index].interactable = !bAutoSkill;
                imgSkillCovers[index].gameObject.SetActive(false);
                txtSkills[index].text = null;
            }
        }
    }

    public void ChangeSkillPreset(int index)
    {
        // Presets change only in Stage battles; iLoading blocks a second change while one is
        // running.
        if (battleType == BattleType.Stage)
        {
            if (iLoading > 0)
            {
                return;
            }
            else
            {
                iLoading += 1;
            }

            ivChar.ClearSkillAvail();
            // An index past the last preset wraps to 0, so with three presets index 3 selects
            // preset 0.
            if (index >= DataHandler.PlayData.skillPresets.Length)
            {
                index = 0;
            }
            DataHandler.ChangeSkillPreset(index);
            DataHandler.PlayData.Save();

            SetSkillPreset();
            iLoading -= 1;
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    public static void SResetSkillPreset()
    {
        if (curMgr != null)
        {
            curMgr.ivChar.ClearSkillAvail();
            curMgr.SetSkillPreset();
        }
    }

    private void SetSkillPreset()
    {
        // The button of the preset in use is disabled and the others enabled.
        for (int i = 0; i < btnSkillPresets.Length; i++)
        {
            btnSkillPresets[i].interactable = DataHandler.PlayData.usePreset != i;
        }

        // dicSkillIndex maps skill key to slot; if a key appears twice, the first slot keeps it.
        dicSkillIndex.Clear();
        for (int i = 0; i < btnSkills.Length; i++)
        {
            int key = DataHandler.PlayData.skillPresets[DataHandler.PlayData.usePreset][i];
            if (key < 0)
            {
                iSkillIds[i] = -1;
                // An empty slot gets a time of 1 and no ticks, so SetSkillUi never divides by zero
                // and hides its cover.
                fSkillTimes[i] = 1f;
                fSkillTicks[i] = 0f;
                goSkillEmptys[i].SetActive(true);
                imgSkills[i].gameObject.SetActive(false);
                imgSkillBg[i].gameObject.SetActive(false);
                imgSkillCovers[i].gameObject.SetActive(false);
                txtSkills[i].text = null;
            }
            else
            {
                if (!dicSkillIndex.ContainsKey(key)) dicSkillIndex.Add(key, i);
                iSkillIds[i] = key;
                fSkillTimes[i] = DataHandler.GetSkillCool(key);
                // Filled slots start at their full cooldown, so after a preset change no skill can
                // be used until it counts down.
                fSkillTicks[i] = fSkillTimes[i];
                goSkillEmptys[i].SetActive(false);
                imgSkills[i].gameObject.SetActive(true);
                imgSkillBg[i].gameObject.SetActive(true);
                imgSkillCovers[i].gameObject.SetActive(true);
                imgSkills[i].sprite = AddressableMgr.GetSkillActiveIconS(key);
                // Grade icon index is the rarity plus 200.
                imgSkillBg[i].sprite = AddressableMgr.GetGradeIcon(DataHandler.GetSkillRarity(251, key) + 200);
            }
            // Every button starts disabled and SetSkillUi decides; a filled slot with zero
            // cooldown is enabled at once unless auto is on.
            btnSkills[i].interactable = false;
            SetSkillUi(i);
        }
    }

    private void SetSkillPresetEnemy()
    {
        // Mirrors SetSkillPreset for the enemy without UI: every filled slot starts at full
        // cooldown and empty slots at zero.
        int cnt = specEnemy.skillPreset.Length;
        dicSkillEnemyIndex.Clear();
        for (int i = 0; i < cnt; i++)
        {
            int key = specEnemy.skillPreset[i];
            if (key < 0)
            {
                fSkillEnemyTicks[i] = 0f;
            }
            else
            {
                if (!dicSkillEnemyIndex.ContainsKey(key)) dicSkillEnemyIndex.Add(key, i);
                fSkillEnemyTicks[i] = specEnemy.skillCool[i];
            }
        }
    }
    
    public static void SResetSkillCooltime()
    {
        curMgr.ResetSkillCooltime();
    }

    public void ResetSkillCooltime()
    {
        // Only the timers are zeroed; covers update the next time SetSkillUi runs for a slot.
        for (int i = 0; i < fSkillTicks.Length; i++)
        {
            fSkillTicks[i] = 0f;
        }
    }
    
    public static void SRecalcSkillCool(int key)
    {
        curMgr.RecalcSkillCool(key);
    }

    private void RecalcSkillCool(int key)
    {
        // Skills not in the current preset are skipped. Remaining time is clamped to the new
        // length: 8 seconds left with a new cooldown of 6 becomes 6.
        int idx = GetSkillPresetIndex(true, key);
        if (idx < 0) return;
        fSkillTimes[idx] = DataHandler.GetSkillCool(key);
        if (fSkillTicks[idx] > fSkillTimes[idx]) fSkillTicks[idx] = fSkillTimes[idx];
        SetSkillUi(idx);
    }

    private int GetSkillPresetIndex(bool bfriendly, int key)
    {
        // Returns -1 for a key not in the chosen side's current preset.
        if (bfriendly)
        {
            if(dicSkillIndex.ContainsKey(key)) return dicSkillIndex[key];
        }
        else
        {
            if(dicSkillEnemyIndex.ContainsKey(key)) return dicSkillEnemyIndex[key];
        }
        return -1;
    }
    #endregion

    public static int SGetSkillRange(int key)
    {
        if (curMgr.dicIvSkill.ContainsKey(key))
        {
            return curMgr.dicIvSkill[key].GetRange();
        }
        return 0;
    }

    public bool GetIsFront(bool bfriendly)
    {
        if (bfriendly)
        {
            return ivChar.GetisFront();
        }
        else
        {
            return ivCharEnemy.GetisFront();
        }
    }
    
    public void OnOffAuto()
    {
        // Ignored in PvP. Turning auto off clears queued skills; turning it on queues each slot's
        // id, empty slots as -1.
        if(battleType == BattleType.Pvp) return;
        bAutoSkill = !bAutoSkill;
        if (bAutoSkill)
        {
            imgBtnAuto.sprite = sprAuto;
            goAuto.SetActive(true);
        }
        else
        {
            imgBtnAuto.sprite = sprAutoOff;
            goAuto.SetActive(false);
            ivChar.ClearSkillAvail();
        }
        if (bAutoSkill)
        {
            for (int i = 0; i < iSkillIds.Length; i++)
            {
                ivChar.AddSkillAvail(iSkillIds[i]);
            }
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }
    private void OnOffAutoTemp(bool bauto)
    {
        // Remembers the state before the change in bAutoSkillPrev for ResetAuto. Unlike OnOffAuto,
        // turning off here keeps queued skills and plays no sound.
        bAutoSkillPrev = bAutoSkill;
        bAutoSkill = bauto;
        if (bauto)
        {
            imgBtnAuto.sprite = sprAuto;
            goAuto.SetActive(true);
        }
        else
        {
            imgBtnAuto.sprite = sprAutoOff;
            goAuto.SetActive(false);
        }
        if (bauto)
        {
            for (int i = 0; i < iSkillIds.Length; i++)
            {
                ivChar.AddSkillAvail(iSkillIds[i]);
            }
        }
    }

    private void ResetAuto()
    {
        // Toggles back through OnOffAuto only when the temporary state differs from the saved one.
        if (bAutoSkill != bAutoSkillPrev)
        {
            OnOffAuto();
        }
    }

    public static bool GetAuto()
    {
        return curMgr.bAutoSkill;
    }
    
    #region background use

    private void SetBg(int idx)
    {
        // Nothing is reloaded when the id matches the current one. Light colors come as 0–255
        // channels scaled to 0–1, so 128 becomes about 0.502.
        if (idx == iBgId) return;
        iBgId = idx;
        dBg bg = DataHandler.GetBg(idx);
        lightGlobal.color = new Color(bg.globalLight[0] / 255f, bg.globalLight[1] / 255f, bg.globalLight[2] / 255f, 1);
        lightChar.color = new Color(bg.charLight[0] / 255f, bg.charLight[1] / 255f, bg.charLight[2] / 255f, 1);
        SetBgCol();
        // The effect prefab is replaced only when the effect type changes; it is loaded from
        // Resources under "bgefc/" and parented next to the main camera.
        if (bgEffect != bg.bgEffect)
        {
            bgEffect = bg.bgEffect;
            GameObject goPrevBg = goBgEffect;
            if (goPrevBg != null)
            {
                Destroy(goPrevBg);
            }
            if (bgEffect != eBgEffect.None)
            {
                goBgEffect = Instantiate(Resources.Load<GameObject>(FormatString.StringFormat("bgefc/{0}", bg.bgEffect.ToString())), camMain.transform.parent);
                goBgEffect.transform.localPosition = Vector3.zero;
            }
        }
        // The sprite loads asynchronously; ALoadBgComp applies it.
        Addressables.LoadAssetAsync<Sprite>(FormatString.StringFormat("bg/{0}", bg.path)).Completed += ALoadBgComp;
    }

    private void SetBgCol()
    {
        // The enhance stone dungeon uses a much wider, flatter background collider than other
        // battles.
        if (battleType == BattleType.EnhanceStoneDungeon)
        {
            colBg.size = new Vector3(122.88f, 6.6f, 1f);
            colBg.center = new Vector3(40f, -0.5f, 0f);
        }
        else
        {
            colBg.size = new Vector3(19f, 13f, 1f);
            colBg.center = new Vector3(0f, -1f, 0f);
        }
    }

    public static BoxCollider SGetBgSize()
    {
        return curMgr.colBg;
    }

    private void ALoadBgComp(AsyncOperationHandle<Sprite> obj)
    {
        // The new sprite is assigned before the old handle is released, so no released sprite
        // stays on screen; the new handle is kept for the next swap.
        srBg.sprite = obj.Result;
        if (handleBg.IsValid())
        {
            Addressables.Release(handleBg);
        }
        srBg.size = new Vector2(225.28f, 20.48f);
        handleBg = obj;
    }

    #endregion

    #region char light use

    private IEnumerator LightCharOff()
    {
        // Fades at two units per second, about half a second from 1 to 0, then sets exactly 0 in
        // case the last step overshot.
        while (lightChar.intensity > 0f)
        {
            lightChar.intensity -= Time.deltaTime * 2;
            yield return null;
        }

        lightChar.intensity = 0f;
    }

    private IEnumerator LightCharOn()
    {
        // Same rate upward, ending at exactly 1.
        while (lightChar.intensity < 1f)
        {
            lightChar.intensity += Time.deltaTime * 2;
            yield return null;
        }

        lightChar.intensity = 1f;
    }
    #endregion

    #region talk box use

    private void ShowTalkBox()
    {
        // iTalkChar -1 means no line is queued; an index at or past iTalkMax is dropped. A shown
        // line is cleared, so each request shows at most once for 2 seconds.
        if (iTalkChar < 0)
        {
            return;
        }
        else if (iTalkChar >= iTalkMax)
        {
            iTalkChar = -1;
            return;
        }
        talkBox.ShowTalkBox(LocalizationText.GetText(FormatString.StringFormat("talkbox{0}", FormatString.TextInt2(iTalkChar))), 2f);
        iTalkChar = -1;
    }
    #endregion

    public static void SPreparePvp(dPvpSpec specmy, dPvpSpec specenemy)
    {
        // Forwards both specs to the instance's PreparePvp.
        curMgr.PreparePvp(specmy, specenemy);
    }

}

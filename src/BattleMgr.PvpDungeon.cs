/*
 * Partial BattleMgr that runs PvP matches, dungeon entry and rewards, the stage-fail scroll and a
 * test-only DPS readout, mostly through static wrappers that forward to the single instance in
 * curMgr. A PvP match runs PreparePvp, then SStartPvp, then EndPvp, which after 1 s calls EndPvp2,
 * which after 0.3 s calls EndPvp3, and finally SExitPvp puts the manager back in Stage mode.
 * During the match, AddPvpDamage keeps the two HP sliders and damage totals that EndPvp2 reads to
 * decide the result. Dungeon entry sets battleType with SetBattleTypeDungeon, which
 * SetDungeonSetting later reads to load the timer and wave count.
 */
using DG.Tweening;
using IVDataFormat;
using Sirenix.OdinInspector;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour // 전투 프로던 가지고 있음
{
    #region PVP
    /// <summary>
    /// Test-mode damage per skill slot, 18 slots, indexed by a skill id minus one and reset by
    /// ResetDps.
    /// </summary>
    private BigInteger[] TestDps = new BigInteger[18];
    #endregion
    [SerializeField] private Dictionary<int, IVSkill> dicIvSkill = new Dictionary<int, IVSkill>();
    [SerializeField] private Dictionary<int, IVSkill> dicIvSkillEnemy = new Dictionary<int, IVSkill>();
    public static int I_InitCos { get; private set; } = 1;
    private int iLoading = 1;
    private int iCosCloth = -1;
    private int iCosWp = -1;

    private int iCosClothEnemy = -1;
    private int iCosWpEnemy = -1;
    private int iCosHairEnemy = -1;
    private int iCosTopEnemy = -1;
    private int iCosEyeEnemy = -1;
    /// <summary>
    /// Fixed positions: V3_CharPvp and V3_CharEnemyPvp put the two fighters 20 units apart,
    /// mirrored about x = 0, when PreparePvp summons them.
    /// </summary>
    static readonly Vector3 V3_CharOrigin = new Vector3(-0f, -2f, -12f);
    static readonly Vector3 V3_CharPvp = new Vector3(-10f, 0f, 0f);
    static readonly Vector3 V3_CharEnemyPvp = new Vector3(10f, 0f, 0f);
    static readonly Vector3 V3_SummonMin = new Vector3(-20f, 6f, -40f);
    static readonly Vector3 V3_SummonMax = new Vector3(20f, 8f, 40f);
    static readonly Vector3 V3_DgSummonMin = new Vector3(-20f, 5f, -16f);
    static readonly Vector3 V3_DgSummonMax = new Vector3(20f, 13f, -16f);
    /// <summary>
    /// Ten offsets: a row of four at y = 0 spaced 3 apart, and rows of three at y = 3 and y = -3.
    /// </summary>
    static readonly Vector3[] V3_AddSummons = new Vector3[]
    {
        new Vector3(-4.5f,0f,0f),
        new Vector3(-1.5f,0f,0f),
        new Vector3(1.5f,0f,0f),
        new Vector3(4.5f,0f,0f),
        new Vector3(-3f,3f,0f),
        new Vector3(0f,3f,0f),
        new Vector3(3f,3f,0f),
        new Vector3(-3f,-3f,0f),
        new Vector3(0f,-3f,0f),
        new Vector3(3f,-3f,0f)
    };
    static readonly Color CLR_DamNormal = new Color(1f, 1f, 1f);
    static readonly Color CLR_DamCritical = new Color(1f, 0.21960784313725490196078431372549f, 0f);
    static readonly Color CLR_CharDam = new Color(0.8f, 0.8f, 0.8f);
    #region Battle State
    /// <summary>
    /// When true, MoveToDir ignores movement input.
    /// </summary>
    public static bool doNotInterupt { get; private set; } = false;

    /// <summary>
    /// Stage is 0 and the seven dungeon kinds are 1 to 7; Pvp is set to 9, so no member has the
    /// value 8.
    /// </summary>
    public enum BattleType // 배틀 상태, 스테이지/던전 진입 등에 따라서 달라짐.
    {
        Stage,
        GoldDungeon,
        EnhanceStoneDungeon,
        PetDungeon,
        AwakenStoneDungeon,
        AwakenDungeon,
        GuardianDungeon,
        RelicDungeon,
        Pvp = 9
    }
    #endregion
    #region BG
    private int iBgId = -1;
    private bool bAutoSkill = true;
    private bool bAutoSkillPrev = true;
    #endregion
    #region etc

    /// <summary>
    /// Eight Addressables handles for loaded Spine skeleton data.
    /// </summary>
    AsyncOperationHandle<SkeletonDataAsset>[] handleSpines = new AsyncOperationHandle<SkeletonDataAsset>[8];

    /// <summary>
    /// Instance that every static entry point in this class dereferences, so it must be assigned
    /// before any of them is called.
    /// </summary>
    private static BattleMgr curMgr = null;
    #endregion
    /// <summary>
    /// Stage sequences are paused first so a stage transition cannot fire in the middle of the
    /// match.
    /// </summary>
    private void PreparePvp(dPvpSpec specmy, dPvpSpec specenemy)
    {
        seqStartStage.Pause();
        seqDieStage.Pause();
        seqChangeStage.Pause();
        seqChangeArea.Pause();

        // Freezes all creatures until StartPvp lifts the pause.
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        StopAllSkill();
        UnsummonMon();
        NoReward();

        battleType = BattleType.Pvp;
        OnOffAutoTemp(true);
        specEnemy = specenemy;

        // Both skill tick arrays are cleared using fSkillTicks.Length, so fSkillEnemyTicks must be
        // at least that long.
        SetSkillPresetEnemy();
        SetSkillPreset();

        for (int i = 0; i < fSkillTicks.Length; i++)
        {
            fSkillTicks[i] = 0f;
            fSkillEnemyTicks[i] = 0f;
        }
        // The sliders hold each side's remaining HP as a fraction, and EndPvp2 reads them to
        // decide the winner, so both start full.
        sldPvpMyHp.value = 1f;
        sldPvpEnemyHp.value = 1f;

        // The countdown comes from PvP system data, not the 90 s default of iStageTimeLeft.
        iStageTimeLeft = DataHandler.pvpSys.timeout;
        txtPvpTime.text = iStageTimeLeft.ToString();

        SetBg(DataHandler.pvpSys.bgId);

        IVCameraController.SMoveCamera(Vector3.zero);
        ivChar.Summon(V3_CharPvp, true);
        ivCharEnemy.Summon(V3_CharEnemyPvp, false);
        // Both sides get their stats from their own spec but share the PvP attack range
        // F_CharRangePvp.
        ivChar.SetStatus(specmy.charAtk, specmy.charHp, specmy.criticalPower, specmy.criticalRate, specmy.move, specmy.speed, F_CharRangePvp, false, false, 1);
        ivCharEnemy.SetStatus(specenemy.charAtk, specenemy.charHp, specenemy.criticalPower, specenemy.criticalRate, specenemy.move, specenemy.speed, F_CharRangePvp, false, false, 1);

        // The cover starts opaque black and fades out over 1 s, revealing the arena.
        imgBattleCover.color = Color.black;
        imgBattleCover.gameObject.SetActive(true);
        imgBattleCover.DOFade(0f, 1f);
        SkillFade(false, true);
    }
    /// <summary>
    /// Starts the prepared match: clears both damage totals, shows both fighters, hides the cover
    /// and unpauses creatures.
    /// </summary>
    public static void SStartPvp()
    {
        curMgr.StartPvp();
    }
    private void StartPvp()
    {
        biBattleDmg = 0;
        biBattleDmgEnemy = 0;
        ivChar.gameObject.SetActive(true);
        ivCharEnemy.gameObject.SetActive(true);
        imgBattleCover.gameObject.SetActive(false);
        CreatureBase.SetBattlePause(false);
    }
    /// <summary>
    /// First step of the end sequence; it freezes combat and holds the cover camera, and EndPvp3
    /// releases it 1.3 s later.
    /// </summary>
    private void EndPvp()
    {
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        imgBattleCover.gameObject.SetActive(true);
        CoverCamera.Hold();
        GameUIMgr.SClosePopup2Button(350);
        Invoke(nameof(EndPvp2), 1f);
        SkillFade(false, true);
    }
    private void EndPvp2()
    {
        imgBattleCover.DOFade(1f, 0.3f);
        Invoke(nameof(EndPvp3), 0.3f);
        // Remaining HP is rounded to whole percent before comparing, so a tie goes to result 1;
        // for example, sliders at 0.456 and 0.455 both round to 46 and give result 1.
        int myLeftPercent = Mathf.RoundToInt(sldPvpMyHp.value * 100f);
        int enemyLeftPercent = Mathf.RoundToInt(sldPvpEnemyHp.value * 100f);
        PvpMgr.SResultPvp(myLeftPercent >= enemyLeftPercent ? 1 : 2, myLeftPercent, enemyLeftPercent, biBattleDmg, biBattleDmgEnemy);
    }
    /// <summary>
    /// Clears skills, summons and pets once the cover has faded in, then releases the camera hold
    /// taken in EndPvp.
    /// </summary>
    private void EndPvp3()
    {
        StopAllSkill();
        UnsummonMon();
        for (int i = 0; i < ivPets.Length; i++)
        {
            ivPets[i].OffPet();
        }
        CoverCamera.Release();
    }
    public static void SExitPvp()
    {
        curMgr.ExitPvp();
    }
    /// <summary>
    /// Returns from PvP to normal stage play: hides both fighters, drops the enemy spec and
    /// costume, restores auto settings and the hot time display, then restarts the stage start
    /// sequence from the beginning.
    /// </summary>
    private void ExitPvp()
    {
        CreatureBase.SetBattlePause(true);
        IVCameraController.SSetTrace(false);
        StopAllSkill();
        UnsummonMon();
        imgBattleCover.gameObject.SetActive(true);
        imgBattleCover.color = Color.black;
        ResetEnemyCostume();
        ivChar.gameObject.SetActive(false);
        ivCharEnemy.gameObject.SetActive(false);
        specEnemy = null;
        battleType = BattleType.Stage;
        GameUIMgr.SSetActiveHotTime(true);
        ResetAuto();
        curMgr.seqStartStage.Restart(true);
    }
    /// <summary>
    /// Called during combat; it does nothing outside PvP. A hit on the friendly side counts toward
    /// the enemy's damage total and moves my HP slider, and the reverse holds for the enemy side;
    /// flefthp is the fraction of HP left, as the sliders start at 1.
    /// </summary>
    public void AddPvpDamage(bool bfriendly, BigInteger bidmg, float flefthp)
    {
        if (battleType != BattleType.Pvp)
            return;

        if (bfriendly)
        {
            biBattleDmgEnemy += bidmg;
            sldPvpMyHp.value = flefthp;
        }
        else
        {
            biBattleDmg += bidmg;
            sldPvpEnemyHp.value = flefthp;
        }
    }

    /// <summary>
    /// Test mode only: adds damage to the slot for a 1-based id (id 1 uses index 0, valid ids 1 to
    /// 18) and shows damage per second as the total divided by the seconds counted by
    /// UpdateDpsOneSec, skipping the text while no second has passed.
    /// </summary>
    public static void SSetTotalDamage(BigInteger dam, int id)
    {
        if (SettingMgr.SGetTest())
        { // TEST
            curMgr.TestDps[id - 1] += dam;
            // Refreshes which per-slot labels are visible, now that a slot may have become
            // nonzero.
            activeDps();
            if (curMgr.timeSec != 0)
                curMgr.txtTestDpsDam[id - 1].text = FormatString.BigIntString1(curMgr.TestDps[id - 1] / curMgr.timeSec);
        }

    }
    /// <summary>
    /// Same per-second calculation for normal attacks; outside test mode it hides the readout's
    /// parent instead.
    /// </summary>
    public static void SSetNormalDamage(BigInteger dam)
    {
        if (SettingMgr.SGetTest())
        { // TEST
            curMgr.txtNormalAttackDpsDam.transform.parent.gameObject.SetActive(true);
            curMgr.TestNormalAttackDps += dam;
            if (curMgr.timeSec != 0)
                curMgr.txtNormalAttackDpsDam.text = FormatString.BigIntString1(curMgr.TestNormalAttackDps / curMgr.timeSec);
        }
        else
        {
            curMgr.txtNormalAttackDpsDam.transform.parent.gameObject.SetActive(false);
        }
    }
    public static void MoveToDir(Vector2 moveVec)
    {
        if (doNotInterupt)
            return;
        curMgr.ivChar.MoveToDir(moveVec);
    }
    /// <summary>
    /// Ticks the seconds counter used as the divisor in the DPS readouts.
    /// </summary>
    public static void UpdateDpsOneSec()
    {
        curMgr.timeSec++;
    }
    public static void ResetDps()
    {
        curMgr.timeSec = 0;
        for (int i = 0; i < curMgr.TestDps.Length; i++)
            curMgr.TestDps[i] = 0;
        curMgr.TestNormalAttackDps = 0;
    }
    /// <summary>
    /// Zeroes the DPS data, then sets each label's localized text key "active" plus its 1-based
    /// slot and hides it until that slot records damage.
    /// </summary>
    public static void SetDpsSkill()
    {
        ResetDps();
        for (int i = 0; i < curMgr.TestDps.Length; i++)
        {
            curMgr.txtTestDps[i].text = LocalizationText.GetText("active" + (i + 1));
            curMgr.txtTestDps[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Shows a slot's label only while its accumulated damage is nonzero.
    /// </summary>
    public static void activeDps()
    {
        for (int i = 0; i < curMgr.TestDps.Length; i++)
        {
            if (curMgr.TestDps[i] == 0)
            {
                curMgr.txtTestDps[i].gameObject.SetActive(false);
                continue;
            }
            else
                curMgr.txtTestDps[i].gameObject.SetActive(true);
        }
    }
    public static BattleType GetBattleType() { return curMgr.battleType; }
    /// <summary>
    /// Unlike ChangeBattleTypeNormal, this only switches the type, without refreshing missions or
    /// the hot time display.
    /// </summary>
    public static void SetBattleTypeStage() { curMgr.battleType = BattleType.Stage; }
    /// <summary>
    /// dungeonKind 0 to 6 maps onto the dungeon members in enum order, each one value lower. Any
    /// other dungeonKind leaves battleType unchanged, but the hot time display has already been
    /// hidden.
    /// </summary>
    public static void SetBattleTypeDungeon(int dungeonKind)
    {
        GameUIMgr.SSetActiveHotTime(false);
        switch (dungeonKind)
        {
            case 0: curMgr.battleType = BattleType.GoldDungeon; break;
            case 1: curMgr.battleType = BattleType.EnhanceStoneDungeon; break;
            case 2: curMgr.battleType = BattleType.PetDungeon; break;
            case 3: curMgr.battleType = BattleType.AwakenStoneDungeon; break;
            case 4: curMgr.battleType = BattleType.AwakenDungeon; break;
            case 5: curMgr.battleType = BattleType.GuardianDungeon; break;
            case 6: curMgr.battleType = BattleType.RelicDungeon; break;
            default: return;
        }
    }
    /// <summary>
    /// Freezes creatures and builds the dungeon level, hides the dungeon exit button and pauses the
    /// normal area and stage sequences so only the dungeon area sequence runs.
    /// </summary>
    public static void DungeonStart(int dungeonLevel)
    {
        CreatureBase.SetBattlePause(true);
        curMgr.InitDungeonStage(dungeonLevel);
        DungeonMgr.OnOffBtnDungeonOut(false);
        curMgr.seqChangeArea.Pause();
        curMgr.seqChangeStage.Pause();
        curMgr.seqDungeonArea.Restart(true);
    }
    public static void ChangeBattleTypeNormal()
    {
        curMgr.battleType = BattleType.Stage;
        MissionMgr.SRefreshMission();
        GameUIMgr.SSetActiveHotTime(true);
    }
    /// <summary>
    /// Shows the fail canvas at once; the skeleton is attached when the Addressables load completes
    /// in ALoadExitComp.
    /// </summary>
    public static void OpenFailScroll()
    {
        curMgr.canvasStageFail.enabled = true;
        Addressables.LoadAssetAsync<SkeletonDataAsset>("effect/game_off/game_off_SkeletonData.asset").Completed += curMgr.ALoadExitComp;
    }
    /// <summary>
    /// Teardown only runs if a skeleton was attached: it shrinks the animation, clears its state
    /// and data, and releases the stored load handle.
    /// </summary>
    public static void CloseFailScroll()
    {
        SkeletonAnimation animFail = curMgr.canvasStageFail.transform.Find("skanim").GetComponent<SkeletonAnimation>();
        if (animFail.skeletonDataAsset != null)
        {
            CoverCamera.Hold();
            animFail.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            animFail.skeletonDataAsset.Clear();
            animFail.ClearState();
            animFail.skeletonDataAsset = null;
            if (curMgr.handleSkAnim.IsValid())
                Addressables.Release(curMgr.handleSkAnim);
            AddressableMgr.SAddUnload();
            CoverCamera.Release();

        }
        curMgr.canvasStageFail.enabled = false;
    }
    /// <summary>
    /// Sorts the animation on the fail canvas's layer at order 16, starts its looping idle
    /// animation, and keeps the handle in handleSkAnim so CloseFailScroll can release it.
    /// </summary>
    private void ALoadExitComp(AsyncOperationHandle<SkeletonDataAsset> obj)
    {
        SkeletonAnimation animFail = canvasStageFail.transform.Find("skanim").GetComponent<SkeletonAnimation>();
        var animFailRenderer = animFail.GetComponent<MeshRenderer>();
        animFailRenderer.sortingLayerID = canvasStageFail.sortingLayerID;
        animFailRenderer.sortingOrder = 16;
        animFail.skeletonDataAsset = obj.Result;
        animFail.Initialize(true, false);
        animFail.AnimationState.SetAnimation(0, "idle", true);
        animFail.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        handleSkAnim = obj;
        CoverCamera.Release();
    }
    public static void CloseSuccessWindow()
    {
        curMgr.stageSuccessWindow.SetActive(false);
        curMgr.awakenSuccessWindow.SetActive(false);
    }

    /// <summary>
    /// With start true it loads both the time limit and the wave count for the current dungeon
    /// kind; with false it only resets the time limit. Stage and Pvp hit the default case and leave
    /// both values unchanged.
    /// </summary>
    private void SetDungeonSetting(bool start)
    {
        if (start)
        {
            switch (battleType)
            {
                case BattleType.GoldDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).wave;
                    break;
                case BattleType.EnhanceStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).wave;
                    break;
                case BattleType.PetDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).wave;
                    break;
                case BattleType.AwakenStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).wave;
                    break;
                case BattleType.AwakenDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).wave;
                    break;
                case BattleType.GuardianDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).wave;
                    break;
                case BattleType.RelicDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).timeOut;
                    iTotalWave = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).wave;
                    break;
                default:
                    return;
            }
        }
        else
        {
            switch (battleType)
            {
                case BattleType.GoldDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG).timeOut;
                    break;
                case BattleType.EnhanceStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.EnhanceStoneDG).timeOut;
                    break;
                case BattleType.PetDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).timeOut;
                    break;
                case BattleType.AwakenStoneDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenStoneDG).timeOut;
                    break;
                case BattleType.AwakenDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.AwakenDG).timeOut;
                    break;
                case BattleType.GuardianDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GuardianDG).timeOut;
                    break;
                case BattleType.RelicDungeon:
                    iStageTimeLeft = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.relicDG).timeOut;
                    break;
                default:
                    return;
            }
        }
        
    }
    /// <summary>
    /// Every slot is hidden first so slots left over from an earlier reward don't show. Each reward
    /// fills the slot with its index, so data must not have more entries than there are slots, and
    /// a reward with a count of zero or less is filled but then hidden.
    /// </summary>
    public static void SettingDungeonClearReward(IVDataFormat.nReward[] data)
    {
        for (int i = 0; i < curMgr.stageSuccessGoodsItem.Length; i++)
        {
            curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < data.Length; i++)
        {
            curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(true);
            curMgr.stageSuccessGoodsItem[i].SetGoods(data[i].rewardType, data[i].rewardId, data[i].rewardCount, false);
            if (data[i].rewardCount <= 0)
            {
                curMgr.stageSuccessGoodsItem[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Converts each reward into a goods entry with the same id, type and count, adds them to the
    /// player's goods, then opens the success window and plays the pickup sound.
    /// </summary>
    public static void GetClearDungeonReward(IVDataFormat.nReward[] data)
    {
        IVDataFormat.nGoods[] gs = new IVDataFormat.nGoods[data.Length];
        for (int i = 0; i < gs.Length; i++)
        {
            gs[i] = new IVDataFormat.nGoods();
            gs[i].propertyId = data[i].rewardId;
            gs[i].propertyType = data[i].rewardType;
            gs[i].propertyCount = data[i].rewardCount;
        }
        DataHandler.AddGoods(gs, DataHandler.Goods, true);
        curMgr.stageSuccessWindow.SetActive(true);
        SoundMgr.PlaySfx(SoundName.GetGoods, SoundName.none, SoundName.none);
    }
    /// <summary>
    /// Grants the rewards for skipped runs straight to goods, without opening a window.
    /// </summary>
    public static void GetClearDungeonSkipReward(IVDataFormat.nReward[] data, int skipCount, float bonus = 1)
    {
        IVDataFormat.nGoods[] gs = new IVDataFormat.nGoods[data.Length];
        for (int i = 0; i < gs.Length; i++)
        {
            gs[i] = new IVDataFormat.nGoods();
            gs[i].propertyId = data[i].rewardId;
            gs[i].propertyType = data[i].rewardType;

            // Evaluated left to right: the count is multiplied by (bonus + 1) scaled by 1,000,000,
            // divided by dConst.RateMaxBi, then multiplied by skipCount. With the default bonus of
            // 1 the factor is (int)(2 × 1,000,000) = 2,000,000.
            gs[i].propertyCount = data[i].rewardCount * (int)((bonus + 1f) * 1000000f) / IVDataFormat.dConst.RateMaxBi * skipCount;
        }
        DataHandler.AddGoods(gs, DataHandler.Goods, true);
    }
    public static void AwakenSuccessWindowEnable()
    {
        curMgr.awakenSuccessWindow.SetActive(true);
    }
    public static void SetAwakenRewardNumber(int i)
    {
        curMgr.awakenNumber.text = i.ToString();
    }
    #region TEST
    public void MoveBgScroll(int i)
    {
    }
    /// <summary>
    /// Moves the background renderer back to the world origin.
    /// </summary>
    public void ResetBgScroll()
    {
        this.srBg.transform.position = new Vector3(0f, 0f, 0f);
    }
    #endregion

    #region Battle

    #region USE SKILL

    /// <summary>
    /// Countdown in seconds, overwritten by PreparePvp from the PvP timeout and by
    /// SetDungeonSetting from the dungeon's timeOut.
    /// </summary>
    private int iStageTimeLeft = 90;
    private int iWave = 1;
    /// <summary>
    /// Default wave count; SetDungeonSetting(true) replaces it with the dungeon's wave value.
    /// </summary>
    private int iTotalWave = 3;
    private IVDataFormat.eBgEffect bgEffect = IVDataFormat.eBgEffect.None;


    #region Buff & Debuff
    private int iTalkChar = -1;
    private int iTalkMax = 8;
    #endregion

    private int iUseSkillid = -1;

    #endregion

    #region DROP ITEM
    private int dropItemPoolCount = 100;
    /// <summary>
    /// Has eight entries, as many as DropItemKind has members.
    /// </summary>
    private int[] dropItemCount = new int[8];
    private Stack<int> dropChestKey = new Stack<int>();

    public enum DropItemKind { Gold = 0, Exp = 1, Box = 2, ColorFlower = 3, MemoryPiece = 4, TradeEventCoin = 5, RaiseEventCoin = 6, RouletteEventCoin = 7 }

    #endregion

    #endregion
}

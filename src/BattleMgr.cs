/*
 * Runs one battle screen and holds its UI references, scene objects, timers and cooldown state.
 * Static entry points such as SInit, SInitCostume and SInitStage forward to the single instance
 * stored in curMgr by Awake, and do nothing while it is null. Update counts down the stage clock
 * once per second and skill cooldowns every 0.1 seconds, and in Pvp it also runs the enemy's
 * cooldowns. InitCostume loads the player's weapon and outfit across several frames, gated by the
 * shared I_InitCos counter. InitStage and InitDungeonStage put wave, timer and retry state back to
 * their starting values for a new run.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Sirenix.OdinInspector;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using IVDataFormat;
using Vector3 = UnityEngine.Vector3;

public partial class BattleMgr : SerializedMonoBehaviour
{
    private const int I_MonTypeNormal = 2;
    private const int I_MonTypeElite = 2;
    private const int I_MonTypeBoss = 1;
    private const int I_MonTypeBigBoss = 1;

    private const int I_SummonMin = 5;
    private const int I_SummonMax = 50;
    private const int I_SummonEliteMin = 1;
    private const int I_SummonEliteMax = 3;

    private const int I_ObjMonCnt = 108;
    private const int I_ObjDamCnt = 200;
    private const float F_DamNormal = 24f;
    private const float F_DamCritical = 32f;

    private const float F_AddYCharHp = 2.5f;
    private const float F_AddYNormalHp = 2.2f;
    private const float F_AddYEliteHp = 3.5f;
    private const float F_AddYBossHp = 5.5f;
    private const float F_AddYAwakenStoneBossHp = 7f;
    private const float F_AddXAwakenStoneBossHp = 5.5f;

    private const float F_AddYCharDam = 3.4f;
    private const float F_AddYNormalDam = 2.6f;
    private const float F_AddYEliteDam = 3.9f;
    private const float F_AddYBossDam = 5.9f;

    private const float F_AddYCharTalk = 2f;

    /// <summary>
    /// Each range is an int product turned into a float, so 6000 * 1000 is 6,000,000, which fits in
    /// an int before the conversion.
    /// </summary>
    private const float F_CharRange = 6000 * 1000;
    private const float F_CharRangePvp = 3600 * 1000;
    private const float F_MonRangeNormal = 2500 * 1000;
    private const float F_MonRangeElite = 3000 * 1000;
    private const float F_MonRangeBoss = 3500 * 1000;

    [Header("Battle UI")]
    private Camera camMain;
    private Camera camUI;
    [SerializeField]
    private Transform trfStageInfo;
    private TextMeshProUGUI txtBattleStage;
    private TextMeshProUGUI txtBattleTime;
    private Button btnBattleRetry;
    private Image imgBattleRetry;
    [SerializeField]
    private Sprite sprBattleRetry;
    [SerializeField]
    private Sprite sprBattleGo;
    [SerializeField]
    private Sprite sprBossElite;
    [SerializeField]
    private Sprite sprBoss;

    [SerializeField]
    private Sprite sprAuto;
    [SerializeField]
    private Sprite sprAutoOff;
    [SerializeField]
    private TextMeshProUGUI txtRetry;

    private Image imgBattleWave;
    private Image imgWaveBoss;
    private GameObject goWaveBossArrow;
    private Image[] imgWaveCapsule;
    private GameObject[] goWaveCapsuleArrow;

    [Header("Pvp")]
    [SerializeField]
    private Transform trfPvp;
    private TextMeshProUGUI txtPvpTime;
    private Slider sldPvpMyHp;
    private Slider sldPvpEnemyHp;

    [Header("Skill")]
    [SerializeField]
    private Transform trfRB;
    private ButtonIV[] btnSkillPresets;
    private Button[] btnSkills;
    private GameObject[] goSkillEmptys;
    private Image[] imgSkills;
    private Image[] imgSkillBg;
    private Image[] imgSkillCovers;
    private TextMeshProUGUI[] txtSkills;
    private Image imgBtnAuto;
    private GameObject goAuto;

    [SerializeField]
    private TextMeshProUGUI[] txtTestDps;
    [SerializeField]
    private TextMeshProUGUI[] txtTestDpsDam;
    [SerializeField]
    private TextMeshProUGUI txtNormalAttackDpsDam;

    /// <summary>
    /// BigInteger is System.Numerics, not Unity's type; the Vector3 alias at the top keeps
    /// UnityEngine.Vector3 the default.
    /// </summary>
    private BigInteger TestNormalAttackDps;

    private int timeSec;

    /// <summary>
    /// The parallel arrays are indexed by skill slot, and Update walks fSkillTicks alongside
    /// iSkillIds.
    /// </summary>
    private float[] fSkillTimes;
    private float[] fSkillTicks;
    private Dictionary<int, int> dicSkillIndex;
    private IVSkill curSkill = null;

    /// <summary>
    /// Enemy cooldowns are counted down only in Pvp, one entry per slot of specEnemy.skillPreset.
    /// </summary>
    private float[] fSkillEnemyTicks;
    private Dictionary<int, int> dicSkillEnemyIndex;

    [Header("Battle Obj")]
    [SerializeField]
    private Canvas canvasUI;
    private Image imgBattleCover;

    private HpBar hpBarChar;
    private HpBar hpBarCharEnemy;
    private RectTransform trfHpBars;
    [SerializeField]
    private GameObject prfHpEnemy;

    private HpBar[] hpBarEnemies;

    private RectTransform trfDamages;
    private RectTransform trfCharDamages;
    [SerializeField]
    private GameObject prfDmgTxt;

    private GameObject[] goDmgTxts;
    private RectTransform[] trfDmgTxts;
    private TextMeshProUGUI[] txtDmgTxts;
    private DOTweenAnimation[] dtaDmgTxts;

    [SerializeField]
    private GameObject prfCharDmgTxt;

    private GameObject[] goCharDmgTxts;
    private RectTransform[] trfCharDmgTxts;
    private TextMeshProUGUI[] txtCharDmgTxts;
    private DOTweenAnimation[] dtaCharDmgTxts;

    private RectTransform trfTxts;
    private TalkBox talkBox;

    private int iLayerBg;
    private int iLayerChar;
    private int iLayerEffect;

    [Header("Battle Scene")]
    [SerializeField]
    private SpriteRenderer srBg;
    [SerializeField]
    private BoxCollider colBg;
    [SerializeField]
    private SpriteRenderer srSkillFade;
    private GameObject goBgEffect;

    [Header("Battle Scene Friendly")]
    [SerializeField]
    private Transform trfFriendlies;
    [SerializeField]
    private IVCharacter ivChar;
    private Transform trfChar;

    [SerializeField]
    private IVPet[] ivPets;
    [SerializeField]
    private IVGuardian ivGuardian;

    private void Update()
    {
        // Both accumulators stop while the battle is paused, so paused time adds nothing to the
        // clock or to the cooldowns.
        if (CreatureBase.GetBattlePause())
        {
            return;
        }

        fTick += Time.deltaTime;
        fTickSec += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.K))
            SetBgCol();

        // An if is used rather than a loop, so at most one second is taken off per frame even
        // after a long frame.
        if (fTickSec >= 1)
        {
            // Subtracting keeps the remainder instead of resetting it: 0.98 plus a 0.05 frame
            // gives 1.03, one second passes, and 0.03 carries over.
            fTickSec -= 1;

            iStageTimeLeft--;
            // When the clock reaches zero, Pvp ends through EndPvp while every other battle type
            // fails through FailTimeOut.
            if (battleType == BattleType.Pvp)
            {
                txtPvpTime.text = iStageTimeLeft.ToString();
                if (iStageTimeLeft <= 0)
                    EndPvp();
            }
            else
            {
                txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
                if (iStageTimeLeft <= 0)
                    FailTimeOut();
            }
        }

        // The 0.1-second step keeps its remainder the same way as the one-second step above.
        if (fTick >= 0.1f)
        {
            fTick -= 0.1f;

            //skillTick
            for (int i = 0; i < fSkillTicks.Length; i++)
            {
                // A negative id marks an empty slot. A slot whose tick has already gone below zero
                // is also skipped, so it counts down no further until fSkillTicks[i] is set again.
                if (iSkillIds[i] >= 0 && fSkillTicks[i] >= 0f)
                {
                    fSkillTicks[i] -= 0.1f;
                    SetSkillUi(i);

                    // A skill is handed to the character only if auto skill is on in the step
                    // where its tick reaches zero. With auto off at that moment it is not queued
                    // later by this loop. Example: 0.05 drops to -0.05, AddSkillAvail runs, and
                    // the slot is skipped from then on.
                    if (fSkillTicks[i] <= 0 && bAutoSkill)
                        ivChar.AddSkillAvail(iSkillIds[i]);
                }
            }

            if (battleType == BattleType.Pvp)
            {
                for (int i = 0; i < fSkillEnemyTicks.Length; i++)
                {
                    // specEnemy.skillPreset must have at least as many entries as
                    // fSkillEnemyTicks. The enemy's skills are added whatever bAutoSkill holds.
                    if (specEnemy.skillPreset[i] >= 0 && fSkillEnemyTicks[i] >= 0f)
                    {
                        fSkillEnemyTicks[i] -= 0.1f;
                        if (fSkillEnemyTicks[i] <= 0)
                            ivCharEnemy.AddSkillAvail(specEnemy.skillPreset[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// InitCostume applies tx2dCloth to the player once its loading wait is over.
    /// </summary>
    private Texture2D tx2dCloth;
    private Texture2D tx2dClothEnemy;

    /// <summary>
    /// An id below zero means the slot is empty, as Update's check shows.
    /// </summary>
    private int[] iSkillIds;

    [Header("Battle Scene Enemy Char")]
    [SerializeField]
    private IVCharacter ivCharEnemy;
    private Transform trfCharEnemy;

    [SerializeField]
    private IVPet[] ivPetsEnemy;
    [SerializeField]
    private IVGuardian ivGuardianEnemy;

    [SerializeField]
    private IVSummon ivsummon;
    [SerializeField]
    private IVSummon ivsummonEnemy;
    [SerializeField]
    private UnityEngine.Rendering.Universal.Light2D lightGlobal;
    [SerializeField]
    private UnityEngine.Rendering.Universal.Light2D lightChar;

    [Header("Battle Scene Enemy")]
    [SerializeField]
    private Transform trfEnemies;
    [SerializeField]
    private GameObject prfEnemy;
    private GameObject[] goMonsters;
    private Transform[] trfMonsters;
    private IVMonster[] ivMonsters;

    [Header("Battle Sound")]
    [SerializeField]
    private AudioSource asSummon;
    [SerializeField]
    private AudioSource asUnsummon;
    [SerializeField]
    private AudioSource asNormalAttack;

    [Header("Battle Scene Effect")]
    [SerializeField]
    private Transform trfEffects;
    [SerializeField]
    private ParticleSystem ptcLvUpChar;
    private Transform trfLvUpChar;
    [SerializeField]
    private ParticleSystem[] ptcGoldDrops;
    private Transform[] trfGoldDrops;
    private TweenerCore<Vector3, Vector3, VectorOptions>[] twcGoldDropMoves;
    private TweenerCore<Vector3, Vector3, VectorOptions>[] twcGoldDropScales;

    /// <summary>
    /// Handle for the background sprite loaded through Addressables.
    /// </summary>
    private AsyncOperationHandle<Sprite> handleBg;

    private float fTick;
    private float fTickSec;

    private bool bRetry;
    private bool bClear;

    private bool bChangeArea;
    private int iMonsterCount;
    private float[] fMonSpeedN;
    private float[] fMonSpeedE;
    private float[] fMonSpeedB;
    private int[] iMonGroupN;
    private int[] iMonGroupE;
    private int[] iMonGroupB;

    private BigInteger biMonAtk;
    private BigInteger biMonHp;

    private Sequence seqStartStage;
    private Sequence seqDieStage;
    private Sequence seqChangeStage;
    private Sequence seqChangeArea;
    private Sequence seqDungeonArea;
    private Sequence seqDungeonStageArea;

    [SerializeField]
    private LevelUpEffect levelUpEffect;

    [Header("Success & Fail")]
    [SerializeField]
    private GameObject stageSuccessWindow;
    private GoodsItem[] stageSuccessGoodsItem;
    [SerializeField]
    private GameObject awakenSuccessWindow;
    private TextMeshProUGUI awakenNumber;
    [SerializeField]
    private Canvas canvasStageFail;
    private GameObject groupButtonFailed;

    private TextMeshProUGUI[] txtLevelUpKind;
    private TextMeshProUGUI[] txtLevelUpGo;
    private TextMeshProUGUI txtJellySad;
    private TextMeshProUGUI txtFailed;
    private TextMeshProUGUI txtClose;

    private int iFadeCnt;

    [SerializeField]
    private GameObject[] canvasStageUnlock;
    private TextMeshProUGUI[] txtUnlockTitle;
    private TextMeshProUGUI[] txtUnlockExplain;
    private TextMeshProUGUI[] txtBtnOk;
    private TextMeshProUGUI[] txtBtnGo;
    private DOTweenAnimation[] dotUnlock;
    [SerializeField]
    private Sprite[] sprUnlockContent;

    [SerializeField]
    private Transform trfDropItem;
    [SerializeField]
    private DropItemObject prfDropItem;
    private DropItemObject[] dropItemPool;
    private int dropItemPoolCountNow;
    
    private bool BgAndCameraChange = false;
    private int bgShift = 0;
    [HideInInspector]
    public bool bOnSkillEffect;
    [HideInInspector]
    public bool bOnDamageText;

    private Vector3 summonPos = Vector3.zero;
    private BattleType battleType;
    private dPvpSpec specEnemy;
    
    private int waveMonCount;
    private int shim = 0;

    /// <summary>
    /// Running damage totals for each side, both starting at zero.
    /// </summary>
    private BigInteger biBattleDmg = 0;
    private BigInteger biBattleDmgEnemy = 0;

    [SerializeField]
    private SkeletonAnimation bossIncoming;
    /// <summary>
    /// Reads curMgr with no null check, so it must only be called after Awake has run.
    /// </summary>
    public static void LevelUpEffectOn()
    {
        curMgr.levelUpEffect.ShowLevelUp(2f);
    }

    private bool doNotUnlockCheck = false;
    private int goToContent = -1;

    private int tradeEventMaxRate;
    private int tradeEventRandomRate;
    private int tradeEventItemCount;

    private int raiseEventMaxRate;
    private int raiseEventRandomRate;
    private int raiseEventItemCount;

    private int rouletteEventMaxRate;
    private int rouletteEventRandomRate;
    private int rouletteEventItemCount;

    private nStageRequest stageData;
    private bool isUnlockCheck;

    private void Awake()
    {
        // Every static wrapper goes through this reference. If more than one instance wakes, the
        // last one to run Awake is the one they use.
        curMgr = this;
    }

    public static void SLocalize()
    {
        if (curMgr != null)
        {
            curMgr.Localize();
        }
    }
    /// <summary>
    /// The fixed indexes below need txtLevelUpKind with at least 4 entries, txtLevelUpGo with at
    /// least 5 and canvasStageUnlock with at least 7, all filled before this method is called.
    /// </summary>
    void Localize()
    {
        txtLevelUpKind[0].text = FormatString.StringFormat("{0}", LocalizationText.GetText("recommand_grow"));
        txtLevelUpKind[1].text = FormatString.StringFormat("{0} {1}", LocalizationText.GetText("bag_weapon"), LocalizationText.GetText("all_enhance"));
        txtLevelUpKind[2].text = FormatString.StringFormat("{0} {1}", LocalizationText.GetText("skill_title"), LocalizationText.GetText("all_enhance"));
        txtLevelUpKind[3].text = FormatString.StringFormat("{0} {1}", LocalizationText.GetText("pet_title"), LocalizationText.GetText("all_enhance"));
        for (int i = 0; i < 5; ++i)
        {
            txtLevelUpGo[i].text = LocalizationText.GetText("shortcut");
        }

        txtJellySad.text = LocalizationText.GetText("stage_fail_jelly_dialogue");
        txtFailed.text = LocalizationText.GetText("fail_recommand");
        txtClose.text = LocalizationText.GetText("click_to_close");

        SetDpsSkill();

        // SetRetry runs before bRetry is reloaded from PlayData.stageRepeat, so it sees the value
        // bRetry held before this call.
        SetRetry();

        bRetry = DataHandler.PlayData.stageRepeat;

        // The unlock arrays are rebuilt and their children found again by name on every call.
        // Renaming txtTitle, txtExplain, btnOk/txt or btnGo/txt in the hierarchy breaks this
        // lookup.
        txtUnlockTitle = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtUnlockExplain = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtBtnOk = new TextMeshProUGUI[canvasStageUnlock.Length];
        txtBtnGo = new TextMeshProUGUI[canvasStageUnlock.Length];
        dotUnlock = new DOTweenAnimation[canvasStageUnlock.Length];

        for (int i = 0; i < canvasStageUnlock.Length; ++i)
        {
            txtUnlockTitle[i] = canvasStageUnlock[i].transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
            txtUnlockExplain[i] = canvasStageUnlock[i].transform.Find("txtExplain").GetComponent<TextMeshProUGUI>();
            txtBtnOk[i] = canvasStageUnlock[i].transform.Find("btnOk").transform.Find("txt").GetComponent<TextMeshProUGUI>();
            txtBtnGo[i] = canvasStageUnlock[i].transform.Find("btnGo").transform.Find("txt").GetComponent<TextMeshProUGUI>();
            dotUnlock[i] = canvasStageUnlock[i].GetComponent<DOTweenAnimation>();

            txtBtnOk[i].text = LocalizationText.GetText("all_confirm");
            txtBtnGo[i].text = LocalizationText.GetText("mission_go");
        }

        // Each index is one unlock popup, from 0 to 6, and gets its own title and explanation
        // keys.
        txtUnlockTitle[0].text = LocalizationText.GetText("unlock_gold_dg");
        txtUnlockExplain[0].text = LocalizationText.GetText("unlock_gold_explain");

        txtUnlockTitle[1].text = LocalizationText.GetText("unlock_enhancestone_dg");
        txtUnlockExplain[1].text = LocalizationText.GetText("unlock_enhancestone_explain");

        txtUnlockTitle[2].text = LocalizationText.GetText("unlock_pet_dg");
        txtUnlockExplain[2].text = LocalizationText.GetText("unlock_pet_explain");

        txtUnlockTitle[3].text = LocalizationText.GetText("unlock_awakenstone_dg");
        txtUnlockExplain[3].text = LocalizationText.GetText("unlock_awakenstone_explain");

        txtUnlockTitle[4].text = LocalizationText.GetText("unlock_awaken_dg");
        txtUnlockExplain[4].text = LocalizationText.GetText("unlock_awaken_explain");

        txtUnlockTitle[5].text = LocalizationText.GetText("unlock_acc");
        txtUnlockExplain[5].text = LocalizationText.GetText("unlock_acc_explain");

        txtUnlockTitle[6].text = LocalizationText.GetText("unlock_treasure");
        txtUnlockExplain[6].text = LocalizationText.GetText("unlock_treasure_explain");
    }

    //초기화
    public static void SInit(Camera cammain, Camera camui)
    {
        if (curMgr != null)
        {
            // Camera tracing is switched off, and both cameras are stored before InitObject runs.
            // The skin setup then uses the character skeleton that exists by that point.
            IVCameraController.SSetTrace(false);
            curMgr.camMain = cammain;
            curMgr.camUI = camui;
            curMgr.InitObject();
            CustomizeMgr.SInitSkin(curMgr.ivChar.GetSkeleton());
        }
    }
    public static void SInitCostume()
    {
        if (curMgr != null)
        {
            // The coroutine is started by its name as a string, so renaming InitCostume without
            // changing this string stops it from starting.
            curMgr.StartCoroutine("InitCostume");
        }
    }

    IEnumerator InitCostume()
    {
        // The enemy character is dressed first with the player's own weapon and outfit ids, and
        // the player's colors are set before the assets load.
        SetEnemyCostume(DataHandler.PlayCostume.weaponId, DataHandler.PlayCostume.outfitId, 1, 1, 1);
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));

        // Starting from 0, the two increments give 2. The wait below ends once another part of the
        // code brings the counter down to 1 or less, and the last line of the coroutine takes one
        // more away.
        I_InitCos += 1;
        iCosWp = DataHandler.PlayCostume.weaponId;
        AddressableMgr.LoadWeaponSpine(iCosWp, ALoadWeaponComp);
        AddressableMgr.LoadWeaponAdd(iCosWp);

        I_InitCos += 1;
        iCosCloth = DataHandler.PlayCostume.outfitId;
        AddressableMgr.LoadClothSpine(iCosCloth, ALoadClothComp);
        AddressableMgr.LoadClothAdd(iCosCloth);
        //로딩 기다림
        while (I_InitCos > 1) yield return null;
        yield return null;
        // SetCostume is followed by InitColor and the three colors again, so the colors are set
        // again on top of the loaded outfit.
        ivChar.SetCostume(tx2dCloth);
        ivChar.InitColor();
        ivChar.SetHairColor(DataHandler.GetColor(DataHandler.PlayCostume.hairColor));
        ivChar.SetTopColor(DataHandler.GetColor(DataHandler.PlayCostume.topColor));
        ivChar.SetEyeColor(DataHandler.GetColor(DataHandler.PlayCostume.eyeColor));

        yield return null;
        //메모리 해제
        AddressableMgr.ReleaseClothSpine(iCosClothEnemy);
        AddressableMgr.ReleaseWeaponSpine(iCosWpEnemy);
        iCosClothEnemy = -1;
        iCosWpEnemy = -1;

        // Each yield pushes the next step to a later frame, so loading, releasing and hiding
        // happen across separate frames.
        yield return null;

        // Both characters are hidden at the end; showing them again is left to the stage start.
        ivChar.gameObject.SetActive(false);
        ivCharEnemy.gameObject.SetActive(false);

        yield return null;

        I_InitCos -= 1;
    }

    public static void SInitStage()
    {
        if (curMgr != null)
            curMgr.InitStage();
    }
    void InitStage()
    {
        // The stage clock restarts from the configured timeout, and the text is updated at once so
        // the old value is never shown.
        iStageTimeLeft = DataHandler.Const.stageTimeout;
        txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);

        iWave = 1;
        // The total wave count has to be known before the capsules are drawn and before wave 1 is
        // set up.
        iTotalWave = GetWaveTotal();
        SetWaveCapsule(iTotalWave);
        GetStageItemGetPercent();
        SetStageAreaWave(DataHandler.PlayData.curStage, iWave);

        SetRetry();

        // The int overload excludes the maximum, so an iTalkMax of 10 gives a value from 3 to 9.
        iTalkChar = UnityEngine.Random.Range(3, this.iTalkMax);

        // The start sequence is played only after the timer, waves and retry state have been set.
        seqStartStage.Play();
    }
    void InitDungeonStage(int dungeonLevel)
    {
        // This method sets neither iStageTimeLeft nor iTotalWave, so the timer text and the
        // capsules show whatever values are present after SetDungeonSetting(true).
        SetDungeonSetting(true);

        txtBattleTime.text = FormatString.TextTimeSec(iStageTimeLeft);
        SetSkillPreset();
        // Cooldowns are cleared after the preset is applied, so every slot of the new preset
        // starts ready.
        ResetSkillCooltime();

        iWave = 1;

        // bgShift and shim go back to 0 before SetDungeonWave runs for wave 1.
        bgShift = 0;
        shim = 0;

        // The capsules are drawn before wave 1 is built, the same order InitStage uses.
        SetWaveCapsule(iTotalWave);
        SetDungeonWave(dungeonLevel, iWave);

        SetRetry();
    }

    //에셋번들

    AsyncOperationHandle<SkeletonDataAsset> handleSkAnim;
}

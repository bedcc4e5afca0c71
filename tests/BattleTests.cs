/*
 * Runs the whole game through StartGame and EngineLoop and checks the battle by reading
 * BattleMgr's private fields through reflection on whichever manager curMgr holds at the time.
 * Each test starts a game and then changes play data or private fields such as the time left. It
 * advances simulated time with RunSeconds, RunUntil or Step and checks the UI, the play data and
 * the saved files. Every RunUntil result is asserted, so a state that never comes fails the test
 * within its time limit. After every stage change the tests wait for Fighting before they count
 * monsters.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle as the game runs it: stages, fails, repeat, skills, pets, costume, dungeons, PvP,
/// the background, the joystick and the damage meter.
/// </summary>
public class BattleTests : GameTestBase
{
    /// <summary>
    /// Mgr is read again on every use, so after a restart or a stage change F and Set reach the
    /// current manager. Type.GetField returns null for a misspelt name, so a wrong name ends in a
    /// NullReferenceException.
    /// </summary>
    static BattleMgr Mgr => (BattleMgr)typeof(BattleMgr).GetField("curMgr", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    static T F<T>(string name) => (T)typeof(BattleMgr).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Mgr);
    static void Set(string name, object value) => typeof(BattleMgr).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Mgr, value);
    static IVCharacter Char => F<IVCharacter>("ivChar");
    /// <summary>
    /// ivMonsters keeps dead monsters in their slots, so only the living ones are counted.
    /// </summary>
    static int MonstersAlive => F<IVMonster[]>("ivMonsters").Count(m => m.IsAlive());
    static bool Fighting => !CreatureBase.GetBattlePause();
    static BigInteger HpMax(CreatureBase c) => (BigInteger)typeof(CreatureBase).GetField("biHpMax", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);

    /// <summary>
    /// ToArray takes the living monsters before any damage, so the lazy Where is not evaluated
    /// again while they die. Each monster takes damage equal to its max HP, and the tests rely on
    /// that to kill it.
    /// </summary>
    static void KillWave()
    {
        foreach (IVMonster m in F<IVMonster[]>("ivMonsters").Where(m => m.IsAlive()).ToArray())
            m.Damage(HpMax(m), false);
    }

    /// <summary>
    /// Reads the playUser object from the user's JSON file in strSaves. The tests poll it with
    /// RunUntil rather than reading it once.
    /// </summary>
    JObject ServerUser()
    {
        return (JObject)JObject.Parse(File.ReadAllText(Path.Combine(strSaves, SingleMgr.UserID + ".json")))["playUser"];
    }

    static string ToastText()
    {
        return GameObject.Find("Toast1").transform.Find("txtMsg").GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void StartSummonsTheCharacterAndFirstWaveAndRunsTheTimer()
    {
        StartGame(true);
        Assert.True(Char.IsAlive());
        Assert.Equal(DataHandler.GetStage(101).normalCount, MonstersAlive);
        TextMeshProUGUI time = F<TextMeshProUGUI>("txtBattleTime");
        Assert.Equal("01:00", time.text);
        // Running 2.05 s rather than 2 s puts the clock just past its second tick, so 01:00 has
        // become 00:58.
        EngineLoop.RunSeconds(2.05f);
        Assert.Equal("00:58", time.text);
    }

    [Fact]
    public void ClearedStageIsSavedAndTheNextStartsWithExpAndGold()
    {
        StartGame(true);
        // Without gold drops, the clear is the only gold of the stage.
        Set("iDropGoldRate", 0);
        BigInteger gold = DataHandler.GetGoods(1);
        Assert.True(EngineLoop.RunUntil(() => DataHandler.PlayData.curStage == 102, 60f));
        var row = DataHandler.GetStage(101);
        // Drop rates are millionths: at a rate of 1,000,000 the clear pays exactly row.gold, and
        // at 1,500,000 it pays 1.5 times as much, truncated by the BigInteger division. Exp starts
        // at zero, so after the clear it equals the stage reward.
        Assert.Equal(gold + row.gold * new BigInteger(BuffMgr.Instance.GetGoldDropRate()) / 1000000, DataHandler.GetGoods(1));
        Assert.Equal(row.exp * new BigInteger(BuffMgr.Instance.GetExpDropRate()) / 1000000, DataHandler.PlayData.playerExp);
        Assert.True(EngineLoop.RunUntil(() => ServerUser().Value<int>("curStage") == 102, 5f));
        // After stage 101 is cleared, the save is expected to hold 102 as clearStage, the same
        // value as curStage.
        Assert.Equal(102, ServerUser().Value<int>("clearStage"));
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(DataHandler.GetStage(102).normalCount, MonstersAlive);

        // A clear that reaches the next level shows the level-up effect.
        LevelUpEffect lvup = F<LevelUpEffect>("levelUpEffect");
        lvup.HideObject();
        // This leaves the player one exp short of level 2, so the exp from the next clear crosses
        // it.
        DataHandler.PlayData.playerExp = DataHandler.GetNeedExp(1) - 1;
        Assert.True(EngineLoop.RunUntil(() => lvup.gameObject.activeSelf, 60f));
        Assert.Equal(2, DataHandler.PlayData.playerLv);
    }

    [Fact]
    public void AreasLastStageEndsOnItsBossAndMovesToTheNextArea()
    {
        StartGame(true);
        // Stage ids are area * 100 + stage, so this is the last stage of area 1, and its clear is
        // expected to lead to 201.
        BattleMgr.SGoToStage(1, DataHandler.Const.stageMax);
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        // The two wave kills clear the normal waves. The third wave is expected to hold only the
        // boss, in slot 106.
        KillWave();
        KillWave();
        IVMonster[] mons = F<IVMonster[]>("ivMonsters");
        Assert.Equal(new[] { 106 }, Enumerable.Range(0, mons.Length).Where(i => mons[i].IsAlive()));
        Assert.Equal(F<Sprite>("sprBoss"), F<Image>("imgWaveBoss").sprite);
        KillWave();
        Assert.Equal(201, DataHandler.PlayData.curStage);
        Assert.True(EngineLoop.RunUntil(() => ServerUser().Value<int>("curStage") == 201, 5f));
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(F<Sprite>("sprBossElite"), F<Image>("imgWaveBoss").sprite);
    }

    [Fact]
    public void TimeOutOrDeathShowsTheFailScreenThenRestartsTheStage()
    {
        StartGame(true);
        Canvas fail = F<Canvas>("canvasStageFail");
        // With one second left, the timer runs out within the 3 s wait.
        Set("iStageTimeLeft", 1);
        Assert.True(EngineLoop.RunUntil(() => fail.enabled, 3f));
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.False(fail.enabled);
        Assert.Equal(101, DataHandler.PlayData.curStage);
        Assert.Equal(1, F<int>("iWave"));
        Assert.Equal(DataHandler.GetStage(101).normalCount, MonstersAlive);

        // Damage equal to the full HP kills the character, which is the second way to fail. The
        // restart is expected to bring HP back to full.
        Char.Damage(BuffMgr.Instance.GetCharHp(), false);
        Assert.True(EngineLoop.RunUntil(() => fail.enabled, 3f));
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.True(Char.IsAlive());
        Assert.Equal(1f, Char.GetHpRate());
        Assert.Equal(101, DataHandler.PlayData.curStage);
    }

    [Fact]
    public void RepeatKeepsTheClearedStageAndIsSaved()
    {
        StartGame(true);
        // The first press turns repeat on and saves it to ES3 at once, which is checked before any
        // time passes.
        Mgr.BtnRetry();
        Assert.Equal(LocalizationText.GetText("btn_repeat_alarm"), ToastText());
        Assert.True(ES3.Load<IVDataFormat.nPlayUser>("playUser", Global.ES3_PlayDatas, null).stageRepeat);
        // Exp above zero shows that a clear has happened, yet the stage stays at 101.
        Assert.True(EngineLoop.RunUntil(() => DataHandler.PlayData.playerExp > 0, 60f));
        Assert.Equal(101, DataHandler.PlayData.curStage);

        Mgr.BtnRetry();
        Assert.Equal(LocalizationText.GetText("btn_progress_alarm"), ToastText());
        Assert.False(DataHandler.PlayData.stageRepeat);
    }

    static IVSkill Skill(int id) => F<Dictionary<int, IVSkill>>("dicIvSkill")[id];

    [Fact]
    public void SkillsCastByButtonAndAutoWithTheirCooldownsAndPresets()
    {
        StartGame(true);
        // Preset slots hold skill ids, and -1 marks an empty slot.
        DataHandler.PlayData.skillPresets[0] = new[] { 1, -1, -1, -1 };
        DataHandler.PlayData.skillPresets[1] = new[] { 2, 3, -1, -1 };
        BattleMgr.SResetSkillPreset();
        // This toggle is expected to leave auto off, so after the cooldown the skill still waits
        // for the button.
        Mgr.OnOffAuto();
        TextMeshProUGUI txtsec = F<TextMeshProUGUI[]>("txtSkills")[0];
        Button btn = F<Button[]>("btnSkills")[0];
        Assert.Equal("5", txtsec.text);
        Assert.False(btn.interactable);
        // Running 5.1 s passes the 5 s cooldown shown at the start.
        EngineLoop.RunSeconds(5.1f);
        Assert.True(btn.interactable);
        Assert.False(Skill(1).gameObject.activeSelf);

        Mgr.UseButtonSkill(0);
        Assert.True(EngineLoop.RunUntil(() => Skill(1).gameObject.activeSelf, 8f));
        Assert.Equal("5", txtsec.text);
        // Pressed again while it cools down, it is not cast.
        Mgr.UseButtonSkill(0);
        EngineLoop.RunSeconds(1.5f);
        // 1.5 s after the cast, 3.5 s are left, and they show as 4.
        Assert.Equal("4", txtsec.text);
        var row = DataHandler.GetSkillActive(1);
        // Both atkValue and the skill damage rate are millionths. With atkValue 2,000,000 at a
        // rate of 1,000,000, the first factor is 2,000,000; multiplied by attack and divided by
        // 1,000,000, that gives twice the attack. The float product is truncated to a BigInteger
        // before the multiplication.
        BigInteger dmg = new BigInteger(row.atkValue * BuffMgr.Instance.GetSkillDamage() / 1000000f) * BuffMgr.Instance.GetCharAtk() / 1000000;
        Assert.Equal(dmg, typeof(IVSkill).GetField("biDmg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Skill(1)));

        // Auto casts again once the cooldown is over.
        Mgr.OnOffAuto();
        // Auto is on again here, and the 8 s limit of RunUntil covers the rest of the cooldown.
        EngineLoop.RunSeconds(1f);
        Assert.True(EngineLoop.RunUntil(() => Skill(1).gameObject.activeSelf, 8f));

        // Switching to preset 1 reloads the slots, the icons and the empty markers, and slot 0's
        // cooldown text now comes from skill 2.
        Mgr.ChangeSkillPreset(1);
        Assert.Equal(1, DataHandler.PlayData.usePreset);
        Assert.Equal(new[] { 2, 3, -1, -1 }, F<int[]>("iSkillIds"));
        Assert.Equal("active_s3", F<Image[]>("imgSkills")[1].sprite.name);
        Assert.True(F<GameObject[]>("goSkillEmptys")[2].activeSelf);
        Assert.Equal(((int)DataHandler.GetSkillCool(2)).ToString(), txtsec.text);
    }

    [Fact]
    public void PetsAndGuardianFromThePresetsComeWithTheCharacterInFrontOrBehind()
    {
        StartGame(true);
        // Preset 1 gets pets 1 and 2, and its third slot stays empty, so pets[2] is expected to
        // stay hidden.
        DataHandler.PlayData.petPresets[1][0] = 1;
        DataHandler.PlayData.petPresets[1][1] = 2;
        DataHandler.GetPlayGuardians()[1] = new IVDataFormat.nPlayGuardian { id = 1, lv = 2 };
        BattleMgr.SSetPet(1);
        BattleMgr.SSetGuardian();
        IVPet[] pets = F<IVPet[]>("ivPets");
        IVGuardian guardian = F<IVGuardian>("ivGuardian");
        Assert.True(pets[0].gameObject.activeSelf && pets[1].gameObject.activeSelf && guardian.gameObject.activeSelf);
        Assert.False(pets[2].gameObject.activeSelf);

        // With the second argument false, the pet is expected behind the character, opposite its
        // facing; with true, the guardian is expected ahead of it. Multiplying by ffacing turns
        // the x offset into a distance along the facing.
        BattleMgr.SSetPetFront(true, false);
        BattleMgr.SSetGuardianFront(true, true);
        float ffacing = Char.GetisFront() ? 1f : -1f;
        Assert.True((pets[0].transform.position.x - Char.transform.position.x) * ffacing < 0f);
        Assert.True((guardian.transform.position.x - Char.transform.position.x) * ffacing > 0f);

        BattleMgr.SGoToStage(1, 2);
        // The companions hide during the stage change and come back with the character once the
        // fight starts again.
        Assert.True(EngineLoop.RunUntil(() => !pets[0].gameObject.activeSelf && !guardian.gameObject.activeSelf, 3f));
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.True(Char.IsAlive() && pets[0].gameObject.activeSelf && pets[1].gameObject.activeSelf && guardian.gameObject.activeSelf);
    }

    [Fact]
    public void CostumeLoadsThroughAddressablesAndChangesOnRequest()
    {
        StartGame(true);
        Assert.StartsWith("cloth0/weapon0/", Char.GetCosInfo());
        // The second word of GetCosInfo(0) holds cloth 0's use count, written as use:N.
        string uses = AddressableMgr.GetCosInfo(0).Split(' ')[1];
        DataHandler.PlayCostume.weaponId = 2;
        DataHandler.PlayCostume.outfitId = 3;
        DataHandler.PlayCostume.hairColor = 2;
        BattleMgr.SSetCharCostume();
        Assert.True(EngineLoop.RunUntil(() => Char.GetCosInfo().StartsWith("cloth3/weapon2/"), 2f));
        Assert.Contains(DataHandler.GetColor(2).ToString(), Char.GetCosInfo());
        // The new cloth is taken twice (the spine and its add) and the old one given back twice.
        Assert.StartsWith("spine/cloth/cloth3 use:2 loaded", AddressableMgr.GetCosInfo(3));
        // Substring(4) drops "use:" before the number, so use:5 before the change must read use:3
        // after it.
        Assert.Equal("use:" + (int.Parse(uses.Substring(4)) - 2), AddressableMgr.GetCosInfo(0).Split(' ')[1]);
    }

    [Fact]
    public void DungeonFightsItsMonstersPaysTheClearAndLeavesForTheStage()
    {
        StartGame(true);
        DungeonMgr dungeon = Object.FindObjectOfType<DungeonMgr>();
        // The gold dungeon is expected to open at difficulty 0, with ten monsters at that
        // difficulty's HP and attack.
        dungeon.OpenDungeon((int)DungeonMgr.DungeonKind.GoldDG);
        dungeon.BtnEnter();
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(BattleMgr.BattleType.GoldDungeon, BattleMgr.GetBattleType());
        var info = DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.GoldDG);
        IVMonster[] mons = F<IVMonster[]>("ivMonsters").Where(m => m.IsAlive()).ToArray();
        Assert.Equal(10, mons.Length);
        Assert.All(mons, m => Assert.Equal(info.diffs[0].monHp, HpMax(m)));
        Assert.Equal(info.diffs[0].monAtk, F<BigInteger>("biMonAtk"));

        BigInteger gold = DataHandler.GetGoods(1);
        var played = DataHandler.GetPlayDungeon(DungeonMgr.DungeonKind.GoldDG);
        // The first clear pays the level-1 reward, raises the dungeon to level 2 and starts the
        // next fight on diffs[1].
        Assert.True(EngineLoop.RunUntil(() => played.totalClear == 1, 60f));
        Assert.Equal(gold + DataHandler.GetDungeonReward(DungeonMgr.DungeonKind.GoldDG, 1)[0].rewardCount, DataHandler.GetGoods(1));
        Assert.True(F<GameObject>("stageSuccessWindow").activeSelf);
        Assert.Equal(2, played.lv);
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.All(F<IVMonster[]>("ivMonsters").Where(m => m.IsAlive()), m => Assert.Equal(info.diffs[1].monHp, HpMax(m)));

        // A skip pays count x (1 + bonus) of each reward.
        var ticket = new[] { new IVDataFormat.nReward { rewardType = 3, rewardId = 12, rewardCount = 1000 } };
        // Traced: 1000 × 3 × (1 + 0.5) = 4500, with none of goods 12 held before.
        BattleMgr.GetClearDungeonSkipReward(ticket, 3, 0.5f);
        Assert.Equal(4500, DataHandler.GetGoods(12));

        dungeon.BtnDungeonOut();
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        Assert.Equal(101, DataHandler.PlayData.curStage);
        Assert.Equal(DataHandler.GetStage(101).normalCount, MonstersAlive);
        Assert.False(F<GameObject>("stageSuccessWindow").activeSelf);
    }

    [Fact]
    public void DungeonTimeOutReturnsToTheStageAndItCannotBeLeftBetweenLevels()
    {
        StartGame(true);
        DungeonMgr dungeon = Object.FindObjectOfType<DungeonMgr>();
        dungeon.OpenDungeon((int)DungeonMgr.DungeonKind.PetDG);
        dungeon.BtnEnter();
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        // Killing every wave clears level 1, and one Step lets the clear be handled before the
        // exit is pressed.
        for (int i = 0; i < DataHandler.GetDungeonTypeInfo(DungeonMgr.DungeonKind.PetDG).wave; i++)
            KillWave();
        EngineLoop.Step();
        // Pressed between levels, the exit is expected to do nothing, so level 2 starts in the
        // same dungeon.
        dungeon.BtnDungeonOut();
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(BattleMgr.BattleType.PetDungeon, BattleMgr.GetBattleType());
        Assert.Equal(2, DungeonMgr.GetDungeonLevel());

        // A timeout in the dungeon goes back to the stage, and the clear from level 1 stays
        // counted once.
        Set("iStageTimeLeft", 1);
        Assert.True(EngineLoop.RunUntil(() => BattleMgr.GetBattleType() == BattleMgr.BattleType.Stage, 2f));
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(DataHandler.GetStage(101).normalCount, MonstersAlive);
        Assert.Equal(1, DataHandler.GetPlayDungeon(DungeonMgr.DungeonKind.PetDG).totalClear);
    }

    /// <summary>
    /// Rates are millionths, so 1,000,000 is 100% for move, speed and skill damage. The empty
    /// preset leaves only normal attacks.
    /// </summary>
    static IVDataFormat.dPvpSpec Spec(int atk)
    {
        return new IVDataFormat.dPvpSpec
        {
            charAtk = atk, charHp = 100, move = 1000000, speed = 1000000, skillDamage = 1000000,
            skillPreset = new[] { -1, -1, -1, -1 }, skillLv = new int[4], skillCool = new float[4]
        };
    }

    static T PvpField<T>(string name) => (T)typeof(PvpMgr).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<PvpMgr>());

    [Fact]
    public void PvpFightIsReportedToPvpMgrAndExitsToTheStage()
    {
        StartGame(true);
        int tries = DataHandler.PlayContent.pvpWeekTry;
        // Attack 50 against attack 10, at 100 HP each, is expected to win, with the enemy's figure
        // at 0% and ours at 80%. The weekly try is counted as well.
        BattleMgr.SPreparePvp(Spec(50), Spec(10));
        Assert.Equal(BattleMgr.BattleType.Pvp, BattleMgr.GetBattleType());
        Assert.Equal(0, MonstersAlive);
        BattleMgr.SStartPvp();
        Assert.True(EngineLoop.RunUntil(() => PvpField<Canvas>("canvasResult").enabled, 10f));
        Assert.True(PvpField<GameObject>("goWin").activeSelf);
        Assert.Equal("80%", PvpField<TextMeshProUGUI>("txtMyPct").text);
        Assert.Equal("0%", PvpField<TextMeshProUGUI>("txtEnemyPct").text);
        Assert.Equal(tries + 1, DataHandler.PlayContent.pvpWeekTry);

        // Closing the result leaves PvP for the stage and hides the enemy character.
        Object.FindObjectOfType<PvpMgr>().CloseResult();
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        Assert.False(F<IVCharacter>("ivCharEnemy").gameObject.activeSelf);
        Assert.Equal(DataHandler.GetStage(101).normalCount, MonstersAlive);
    }

    [Fact]
    public void AreaBackgroundSetsItsLightsAndSprite()
    {
        StartGame(true);
        var light = F<UnityEngine.Rendering.Universal.Light2D>("lightGlobal");
        var lightchar = F<UnityEngine.Rendering.Universal.Light2D>("lightChar");
        SpriteRenderer bg = F<SpriteRenderer>("srBg");
        // Area 1 is expected to set the character light and area 2 the global light. Each colour
        // channel is a 0–255 value divided by 255.
        Assert.Equal(new Color(1f, 240f / 255f, 220f / 255f, 1f), lightchar.color);
        Assert.Equal("bg_forest", bg.sprite.texture.name);

        BattleMgr.SGoToStage(2, 1);
        Assert.True(EngineLoop.RunUntil(() => Fighting, 10f));
        Assert.Equal(new Color(200f / 255f, 200f / 255f, 1f, 1f), light.color);
        Assert.Equal("bg_cave", bg.sprite.texture.name);
    }

    [Fact]
    public void JoystickDragMovesTheCharacterButNotInATransition()
    {
        StartGame(true);
        VirtualPad pad = Object.FindObjectOfType<VirtualPad>();
        // The drag ends 200 pixels to the right of the press point, with no vertical change.
        pad.OnPointerDown(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(500f, 800f) });
        pad.OnDrag(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(700f, 800f) });
        Vector3 from = Char.transform.position;
        EngineLoop.RunSeconds(0.5f);
        Assert.True(Char.transform.position.x > from.x + 1f);
        // y is compared to 3 decimal places, because a horizontal drag must not move it.
        Assert.Equal(from.y, Char.transform.position.y, 3);
        Assert.True(Char.GetisFront());

        BattleMgr.SGoToStage(1, 2);
        // Two frames let the transition start; from then on doNotInterupt is set and the pad input
        // does not move the character.
        EngineLoop.RunFrames(2);
        Assert.True(BattleMgr.doNotInterupt);
        from = Char.transform.position;
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(from, Char.transform.position);
    }

    [Fact]
    public void DpsMeterShowsDamagePerSkillInTestMode()
    {
        // The flag is saved before StartGame, so the game starts in test mode.
        ES3.Save(Global.ES3_TestMod, true);
        StartGame(true);
        DataHandler.PlayData.skillPresets[0] = new[] { 1, -1, -1, -1 };
        BattleMgr.SResetSkillPreset();
        TextMeshProUGUI[] rows = F<TextMeshProUGUI[]>("txtTestDps");
        Assert.True(EngineLoop.RunUntil(() => rows[0].gameObject.activeSelf, 10f));
        // Only slot 0 has a skill, so only its row shows.
        Assert.False(rows[1].gameObject.activeSelf);
        BigInteger total = F<BigInteger[]>("TestDps")[0];
        Assert.True(total > 0);
        Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(F<TextMeshProUGUI[]>("txtTestDpsDam")[0].text), 10f));
        Assert.True(F<TextMeshProUGUI>("txtNormalAttackDpsDam").transform.parent.gameObject.activeSelf);
        Assert.True(F<BigInteger>("TestNormalAttackDps") > 0);

        // With the setting off, the normal-attack row hides and the battle goes on.
        typeof(SettingMgr).GetField("bTest", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Object.FindObjectOfType<SettingMgr>(), false);
        int kills = DataHandler.GetTotalRecord().monsterKill;
        Assert.True(EngineLoop.RunUntil(() => !F<TextMeshProUGUI>("txtNormalAttackDpsDam").transform.parent.gameObject.activeSelf, 10f));
        // More kills after the change show that the battle kept going.
        Assert.True(EngineLoop.RunUntil(() => DataHandler.GetTotalRecord().monsterKill > kills, 30f));
    }
}

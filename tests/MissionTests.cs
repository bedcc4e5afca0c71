/*
 * Tests of MissionMgr's main panel inside a running game. The panel shows the current mission's
 * condition, progress and reward, folds sideways, hides while a dungeon runs and moves on as
 * records grow. Progress comes from DataHandler's records, so tests add records with AddRecord and
 * call SRefreshMission before reading the panel. ConditionTests checks isClearAchievements and
 * GetAchievementValue directly against records for each kind of condition, including stage clears
 * and repeat quests. The helpers find the panel by its path under the MissionMgr object, so a
 * renamed child breaks every test here.
 */
using System.Linq;
using IVDataFormat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main mission panel, its go and claim, and the conditions it checks.
/// </summary>
public class MissionTests : GameTestBase
{
    /// <summary>
    /// Found again on every access, so it always points at the manager of the game the current test
    /// started.
    /// </summary>
    static MissionMgr Mission { get { return Object.FindObjectOfType<MissionMgr>(); } }
    static Transform Panel { get { return GameObject.Find("MissionMgr").transform.Find("canvasUiParent/canvasUi/MainPanel"); } }
    static string PanelText(string name) { return Panel.Find(name).GetComponent<TextMeshProUGUI>().text; }

    [Fact]
    public void PanelShowsTheMissionItsProgressAndRewardAndFolds()
    {
        StartGame(true);
        // The battle is paused so that no kill lands between the added record and the panel reads.
        CreatureBase.SetBattlePause(true);
        DataHandler.AddRecord(eCondition.MonsterCnt, 3);
        MissionMgr.SRefreshMission();
        // The panel caps progress at the mission's target of 10, so kills the game already made
        // are clamped the same way: 3 kills show as 3/10 and a slider of 0.3.
        int kills = System.Math.Min(DataHandler.GetTotalRecord().monsterKill, 10);
        Assert.Equal(FormatString.TextCondition(eCondition.MonsterCnt, 10), PanelText("txtCond"));
        Assert.Equal(kills + "/10", PanelText("txtClearRate"));
        Assert.Equal(kills / 10f, Panel.Find("sldPanel").GetComponent<Slider>().value, 3);
        // Each kill reaches the panel as it happens.
        CreatureBase.SetBattlePause(false);
        // Waits up to 30 seconds of engine time for a real kill, then checks that the panel text
        // followed it with no refresh call.
        Assert.True(EngineLoop.RunUntil(() => DataHandler.GetTotalRecord().monsterKill > kills, 30f));
        Assert.Equal(System.Math.Min(DataHandler.GetTotalRecord().monsterKill, 10) + "/10", PanelText("txtClearRate"));
        // The reward shows 100, the same amount the claim test expects to be added to goods 11.
        Assert.Equal("100", GameObject.Find("MissionMgr").transform.Find("canvasUiParent/canvasUi/GoodsItem/txtCount").GetComponent<TextMeshProUGUI>().text);

        // Folding slides the panel 260 units left, and unfolding returns it to x 0.
        Mission.FoldOpenCloseUi(false);
        Assert.Equal(-260f, ((RectTransform)Panel).anchoredPosition.x);
        Mission.FoldOpenCloseUi(true);
        Assert.Equal(0f, ((RectTransform)Panel).anchoredPosition.x);
    }

    [Fact]
    public void PanelIsHiddenInADungeonAndBackOnTheStage()
    {
        StartGame(true);
        Canvas canvas = GameObject.Find("MissionMgr").transform.Find("canvasUiParent/canvasUi").GetComponent<Canvas>();
        // Entering the gold dungeon disables the mission canvas, and the test waits for
        // BattleMgr.doNotInterupt to clear before leaving.
        DungeonMgr.SMoveDungeon(eEventMoveType.DgGold);
        Object.FindObjectOfType<DungeonMgr>().BtnEnter();
        Assert.False(canvas.enabled);
        Assert.True(EngineLoop.RunUntil(() => !BattleMgr.doNotInterupt, 10f));
        // A kill recorded inside the dungeon must be on the panel once the player is back.
        DataHandler.AddRecord(eCondition.MonsterCnt, 1);
        Object.FindObjectOfType<DungeonMgr>().BtnDungeonOut();
        Assert.True(canvas.enabled);
        Assert.Equal(System.Math.Min(DataHandler.GetTotalRecord().monsterKill, 10) + "/10", PanelText("txtClearRate"));
    }

    [Fact]
    public void PlayingMovesTheMissionsOn()
    {
        StartGame(true);
        // Up to 120 seconds of play should gather the 10 kills the first mission needs, so its
        // clear particle is active after a refresh.
        Assert.True(EngineLoop.RunUntil(() => DataHandler.GetTotalRecord().monsterKill >= 10, 120f));
        MissionMgr.SRefreshMission();
        Assert.True(GameObject.Find("MissionMgr").transform.Find("canvasUiParent/canvasUi/ptcMissionClear").gameObject.activeSelf);

        // A stage-clear mission for 102 reads 0 until the player reaches 103, because a stage
        // counts only once it has been passed.
        var stage = new nAchivement(eContentType.QuestMission, eCondition.StageClear, 102, 2);
        Assert.Equal(0, DataHandler.isClearAchievements(stage));
        Assert.True(EngineLoop.RunUntil(() => DataHandler.PlayData.curStage >= 103, 300f));
        Assert.Equal(1, DataHandler.isClearAchievements(stage));
    }

    [Fact]
    public void AnUnmetMissionsButtonOpensItsContent()
    {
        StartGame(true);
        // With the mission level raised by this record, the current mission is unmet, so its
        // button opens the gacha canvas instead of claiming.
        DataHandler.AddRecord(eCondition.MissionClearLv, 2);
        MissionMgr.SRefreshMission();
        Mission.btnMission();
        Assert.True(GameObject.Find("GachaMgr").transform.Find("canvasUiParent/canvasUi").GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void AMetMissionIsClaimedWithItsRewardThenTheNextComes()
    {
        StartGame(true);
        CreatureBase.SetBattlePause(true);
        // Ten kills meet the first mission. The claim must raise missionLv to 2, add 100 to goods
        // 11, show PopupGoods and put the stage-clear 102 mission on the panel.
        DataHandler.AddRecord(eCondition.MonsterCnt, 10);
        MissionMgr.SRefreshMission();
        var dia = DataHandler.GetGoods(11);
        Mission.btnMission();
        Assert.True(EngineLoop.RunUntil(() => DataHandler.GetTotalRecord().missionLv == 2, 10f));
        Assert.Equal(dia + 100, DataHandler.GetGoods(11));
        Assert.NotNull(GameObject.Find("PopupGoods"));
        Assert.Equal(FormatString.TextCondition(eCondition.StageClear, 102), PanelText("txtCond"));

        // The last mission claimed, the all-clear panel shows.
        DataHandler.AddRecord(eCondition.MissionClearLv, 2);
        // The raised mission level and 30 minutes of play time meet the last mission. A forced
        // save check and one second of frames run before it is claimed.
        DataHandler.AddRecord(eCondition.PlayTimeM, 30);
        SingleMgr.CheckSaveData(true);
        EngineLoop.RunSeconds(1f);
        MissionMgr.SRefreshMission();
        Mission.btnMission();
        Assert.True(EngineLoop.RunUntil(() => Panel.Find("AllClear").gameObject.activeSelf, 10f));
    }
}

/// <summary>
/// Checks DataHandler's condition answers straight from records, without starting a game.
/// isClearAchievements gives 0 or 1 for a quest mission and the number of ready claims for a repeat
/// quest, and GetAchievementValue gives the current amount.
/// </summary>
public class ConditionTests : TestBase
{
    [Fact]
    public void ConditionsAnswerFromThePlayersRecords()
    {
        DataHandler.InitPlayData();
        var cases = new[]
        {
            (eCondition.MonsterCnt, 5), (eCondition.GachaWeapon, 3), (eCondition.PlayTimeM, 60),
            (eCondition.EnhanceGoldAtk, 4), (eCondition.PlayerLv, 3), (eCondition.EquipHaveWeaponD, 1),
            (eCondition.GachaAll, 3), (eCondition.EnhancePointAll, 3)
        };
        // On fresh play data every listed condition is unmet.
        foreach (var (cond, value) in cases)
            Assert.Equal(0, DataHandler.isClearAchievements(new nAchivement(eContentType.QuestMission, cond, value, 1)));

        DataHandler.AddRecord(eCondition.MonsterCnt, 5);
        DataHandler.AddRecord(eCondition.GachaWeapon, 3);
        DataHandler.AddRecord(eCondition.PlayTimeM, 60);
        // Some conditions are read from stats, levels, level points and goods rather than records,
        // so those values are set directly on the data.
        DataHandler.GetCharStat((int)ePlayerPower.Atk).level = 4;
        DataHandler.PlayData.playerLv = 3;
        DataHandler.GetCharLvPoint(3).level = 4;
        DataHandler.AddGoods(new[] { new nGoods { propertyType = (int)eItemType.Weapon, propertyId = 1, propertyCount = 4 } }, DataHandler.Goods, false);
        // Every condition that was unmet above must now be met and have a value other than -1.
        foreach (var (cond, value) in cases)
        {
            var achive = new nAchivement(eContentType.QuestMission, cond, value, 1);
            Assert.Equal(1, DataHandler.isClearAchievements(achive));
            Assert.NotEqual(-1, DataHandler.GetAchievementValue(achive));
        }
        Assert.Equal(5, DataHandler.GetAchievementValue(new nAchivement(eContentType.QuestMission, eCondition.MonsterCnt, 5, 1)));
        Assert.Equal(3, DataHandler.GetAchievementValue(new nAchivement(eContentType.QuestMission, eCondition.EnhancePointAll, 3, 1)));

        // A stage counts once the player is past it.
        DataHandler.GoToStage(1, 2);
        Assert.Equal(0, DataHandler.isClearAchievements(new nAchivement(eContentType.QuestMission, eCondition.StageClear, 102, 1)));
        DataHandler.GoToStage(1, 3);
        Assert.Equal(1, DataHandler.isClearAchievements(new nAchivement(eContentType.QuestMission, eCondition.StageClear, 102, 1)));

        // A repeat quest gives the claims ready: 25 kills of 10 with none claimed is 2.
        DataHandler.AddRecord(eCondition.MonsterCnt, 20);
        Assert.Equal(2, DataHandler.isClearAchievements(new nAchivement(eContentType.RepeatQuest, eCondition.MonsterCnt, 10, 1)));

        // DailyQuestClearTotal gets -1 from GetAchievementValue, unlike every condition in the
        // list above.
        Assert.Equal(-1, DataHandler.GetAchievementValue(new nAchivement(eContentType.QuestMission, eCondition.DailyQuestClearTotal, 1, 1)));
    }
}

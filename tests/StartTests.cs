/*
 * Drives the game from a cold start through guest login, the in-game clock, server saves, server
 * errors, lost network, pause and the back key, stepping frames with EngineLoop and reading state
 * from SingleMgr, DataHandler, ES3 and the server's JSON files. Tests that begin in play call
 * StartGame(true), and StartGame(false) after Restart to bring the same user back. Server-side
 * state lives in files under strSaves and strServerData: one helper reads a user's save, another
 * edits a server data file in place. Popups are found by object name and read through their txtMsg
 * text.
 */
using System;
using System.IO;
using System.Linq;
using IVDataFormat;
using IVServerFormat;
using Newtonsoft.Json.Linq;
using TMPro;
using Unity.Notifications.Android;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, guest login, the clock, saves, server errors, pause and quit, against the server stand-in.
/// </summary>
public class StartTests : GameTestBase
{
    /// <summary>
    /// Reads the server's save for the current user, a JSON file named by SingleMgr.UserID under
    /// strSaves; File.ReadAllText throws if that user has never been saved there.
    /// </summary>
    JObject ServerSave()
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(strSaves, SingleMgr.UserID + ".json")));
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, so null means the popup is closed and any text means
    /// it is open.
    /// </summary>
    static string OpenPopupText(string name)
    {
        GameObject pp = GameObject.Find(name);
        return pp == null ? null : pp.transform.Find("txtMsg").GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void FirstStartSignsInAGuestAndEntersPlay()
    {
        // The title reads the system language on the first start: Japanese must be saved under the
        // language key and select the JA text set. English is put back at the end so later tests
        // are not affected.
        Application.systemLanguage = SystemLanguage.Japanese;
        var title = new GameObject("Title");
        title.AddComponent<MainMgr>();
        // Two frames in, the guest button is still hidden; it must show within five seconds, with
        // the user still logged out.
        EngineLoop.RunFrames(2);
        Assert.False(GuestButton(title).gameObject.activeInHierarchy);
        Assert.True(EngineLoop.RunUntil(() => GuestButton(title).gameObject.activeInHierarchy, 5f));
        Assert.Equal((int)SystemLanguage.Japanese, ES3.Load<int>("language", -1));
        Assert.Equal("JA", LocalizationText.GetLanguage());
        Assert.Equal(SingleMgr.eUserState.Logout, SingleMgr.UserState);
        // A trip to the background on the title leaves the clock free to run in play.
        EngineLoop.SendApplicationPause(true);
        EngineLoop.SendApplicationPause(false);

        // The server is down at the guest login: once it is back, the start button loads the user.
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        // The server URL points at an unreachable local address, so the guest login fails into a
        // one-button popup. The real URL is restored before Yes is pressed so that the later start
        // can reach the server.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1/");
        GuestButton(title).Press();
        Assert.True(EngineLoop.RunUntil(() => OpenPopupText("Popup1Button") != null, 30f));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        // Yes on the error popup does not enter play by itself: after a second there is still no
        // InGame object, and only the start button loads the user.
        GameObject.Find("Popup1Button").GetComponent<IVPp1Button>().BtnYesPressed();
        EngineLoop.RunSeconds(1f);
        Assert.Null(GameObject.Find("InGame"));
        title.transform.Find("canvasMainParent/canvasMain/btnStart").GetComponent<UnityEngine.UI.Button>().Press();
        // Play counts as entered only when InGame exists and battle pause is off. At that point
        // the login flag, stage 101, a stage battle and a server save file must all be present.
        Assert.True(EngineLoop.RunUntil(() => GameObject.Find("InGame") != null && !CreatureBase.GetBattlePause(), 30f));
        Assert.Equal(SingleMgr.eUserState.Login, SingleMgr.UserState);
        Assert.Equal(1, ES3.Load<int>("login", 0));
        Assert.Equal(101, DataHandler.PlayData.curStage);
        Assert.Equal(BattleMgr.BattleType.Stage, BattleMgr.GetBattleType());
        Assert.True(File.Exists(Path.Combine(strSaves, SingleMgr.UserID + ".json")));
        // The clock advances with frame time: two simulated seconds move TimeUtils.Now forward by
        // at least two seconds.
        DateTime now = TimeUtils.Now();
        EngineLoop.RunSeconds(2f);
        Assert.True(TimeUtils.Now() >= now.AddSeconds(2));
        Application.systemLanguage = SystemLanguage.English;
    }

    [Fact]
    public void NextStartSignsInByItselfAndLoadsTheSavedUser()
    {
        StartGame(true);
        string uid = SingleMgr.UserID;
        // Battle pause keeps play from moving the stage, so curStage stays at what GoToStage sets.
        // Chapter 1 stage 3 reads 103, just as 1, 4 gives 104 and 1, 6 gives 106 further down.
        CreatureBase.SetBattlePause(true);
        DataHandler.GoToStage(1, 3);
        DataHandler.AddGoods(new[] { new nGoods { propertyType = (int)eItemType.Cash, propertyId = 11, propertyCount = 777 } }, DataHandler.Goods, false);
        // dia is the total after adding 777, whatever the starting amount, so the restart check
        // compares whole totals.
        var dia = DataHandler.GetGoods(11);
        // CheckSaveData(true) asks for a server save, and IsNeedSave turning false shows the
        // server has stored it.
        SingleMgr.CheckSaveData(true);
        Assert.True(EngineLoop.RunUntil(() => !SingleMgr.IsNeedSave, 10f));
        // Only the server keeps it: the device's copy of the player's data goes.
        File.Delete(Path.Combine(strDataPath, Global.ES3_PlayDatas));
        File.Delete(Path.Combine(strDataPath, Global.ES3_PlayGoods));

        // Restart followed by StartGame(false) must sign in the same user and rebuild stage and
        // goods from the server, because the local files were deleted.
        Restart();
        StartGame(false);
        Assert.Equal(uid, SingleMgr.UserID);
        Assert.Equal(103, DataHandler.PlayData.curStage);
        Assert.Equal(dia, DataHandler.GetGoods(11));
    }

    [Fact]
    public void ClockCountsMinutesAndRunsTheNewDayOnce()
    {
        StartGame(true);
        // Network time is set ten seconds before 01:00 UTC, the daily reset, and the daily record
        // holds a rename count of 2.
        TimeUtils.SetNetworkTime(new DateTime(2026, 12, 14, 0, 58, 50, DateTimeKind.Utc), false);
        DataHandler.AddRecord(eCondition.RenameCnt, 2);
        EngineLoop.RunSeconds(60f);
        // Sixty seconds later the clock reads 00:59:50. That gives one minute of play time, and
        // the daily count is still 2 because the reset has not come yet.
        Assert.Equal(1, DataHandler.GetTotalRecord().playTime);
        Assert.Equal(2, DataHandler.GetDailyRecord().renameCnt);

        // Twenty more seconds reach 01:00:10, which is past 01:00 plus the longest 9 s delay. The
        // day has turned, so the daily count is cleared and the total keeps the 2.
        EngineLoop.RunSeconds(20f);
        Assert.Equal(0, DataHandler.GetDailyRecord().renameCnt);
        Assert.Equal(2, DataHandler.GetTotalRecord().renameCnt);
        // The next reset is 01:00 the next day, with its 0 to 9 s delay.
        Assert.InRange((TimeUtils.NextDayUtc() - new DateTime(2026, 12, 15, 1, 0, 0)).TotalSeconds, 0, 9);
        // A record added after the reset must still be in the daily count five seconds later, so
        // the new day does not run a second time.
        DataHandler.AddRecord(eCondition.RenameCnt, 1);
        EngineLoop.RunSeconds(5f);
        Assert.Equal(1, DataHandler.GetDailyRecord().renameCnt);
    }

    [Fact]
    public void SavesGoToTheServerPeriodicallyAndOnDemand()
    {
        StartGame(true);
        // 301 s is just past five minutes of play. The server copy must show 5 minutes of
        // playTime, with nothing left to save.
        EngineLoop.RunSeconds(301f);
        Assert.False(SingleMgr.IsNeedSave);
        Assert.Equal(5, ServerSave()["playRecordTotal"].Value<int>("playTime"));
        Assert.Equal(1, DataHandler.GetMailCount());

        // A box opened with unsaved changes waits for the save, then opens once.
        DataHandler.AddGoods(new[] { new nGoods { propertyType = (int)eItemType.Chest, propertyId = 2, propertyCount = 2 } }, DataHandler.Goods, false);
        UnityEngine.Object.FindObjectOfType<BagMgr>().BtnUseConsume(2);
        Assert.Equal(2, DataHandler.GetBoxPlayDatas().boxes[2]);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(1, DataHandler.GetBoxPlayDatas().boxes[2]);
        // A further save request after the chest opens must not open it again, so the count stays
        // at 1.
        SingleMgr.CheckSaveData(true);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(1, DataHandler.GetBoxPlayDatas().boxes[2]);

        // With the server disposed, the requested save cannot finish within 15 s, and IsNeedSave
        // stays set.
        server.Dispose();
        SingleMgr.CheckSaveData(true);
        EngineLoop.RunSeconds(15f);
        Assert.True(SingleMgr.IsNeedSave);
    }

    void SetServerData(string file, Action<JObject> change)
    {
        // Reads the whole file, edits it through the JObject and writes it back, so the next
        // server reply built from that file carries the change.
        string path = Path.Combine(strServerData, file);
        JObject data = JObject.Parse(File.ReadAllText(path));
        change(data);
        File.WriteAllText(path, data.ToString());
    }

    [Fact]
    public void UpdateNoticeFromTheServerTurnsTheUpdateCheckOn()
    {
        StartGame(true);
        // The server's notice flag is only seen when the client polls again, and waiting up to 310
        // s covers that. The {0} in the message gets filled in, so only the start of the text is
        // compared.
        SetServerData("gameinfo.json", d => { d["isNotice"] = true; d["updateMsg"] = "Update in {0}"; });
        Assert.True(EngineLoop.RunUntil(() => OpenPopupText("Toast1") != null, 310f));
        Assert.StartsWith("Update in", OpenPopupText("Toast1"));
    }

    [Fact]
    public void ServerErrorsShowTheirPopupAndFatalOnesStopTheConnection()
    {
        StartGame(true);
        SvError got = null;
        // A mission post with a fresh nIdCnt makes the server answer NOT_MATCHED_QUEST. The error
        // callback receives the error, and its localized text opens in the one-button popup.
        SvConnectManager.Instance.RequestSvPost(true, 0, UrlApi.GetUrl("mission"), typeof(cQuestMissionReturn), (r, q) => { }, (e, q) => got = e, new nIdCnt(), false);
        Assert.True(EngineLoop.RunUntil(() => got != null, 10f));
        Assert.Equal(eErrorCode.NOT_MATCHED_QUEST, got.code);
        Assert.Equal(LocalizationText.GetText("error_quest"), OpenPopupText("Popup1Button"));

        // Maintenance in game info is fatal: the next info request makes the connection manager
        // stop the game and show the inspection message.
        SetServerData("gameinfo.json", d => d["maintenance"] = true);
        SvConnectManager.Instance.RequestSvGet(true, 0, UrlApi.GetUrl("game/info"), typeof(dGame), r => { }, e => got = e, false);
        Assert.True(EngineLoop.RunUntil(() => SvConnectManager.Instance.IsStopGame(), 10f));
        Assert.Equal(LocalizationText.GetText("msg_inspect"), OpenPopupText("Popup1Button"));
    }

    [Fact]
    public void LostNetworkWaitsOnTheCheckNetworkPopup()
    {
        StartGame(true);
        // With no reachability, a save request sets timeScale to 0 and opens the check-network
        // popup, and the save stays pending.
        Application.internetReachability = NetworkReachability.NotReachable;
        SingleMgr.CheckSaveData(true);
        EngineLoop.RunSeconds(2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(LocalizationText.GetText("msg_checknetwork"), OpenPopupText("PopupCheckNet"));
        Assert.True(SingleMgr.IsNeedSave);

        // Reachability must be back before Yes is pressed. The retry then completes the pending
        // save and time scale returns to 1.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameObject.Find("PopupCheckNet").GetComponent<IVPp1Button>().BtnYesPressed();
        Assert.True(EngineLoop.RunUntil(() => !SingleMgr.IsNeedSave, 10f));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseSchedulesTheLocalizedEndOfDayNoticeAsTheSettingsAllowAndResumeCancelsIt()
    {
        // Notifications start off in ES3, and the first start is in Japanese. The notice scheduled
        // later must use that language even after the system language goes back to English.
        ES3.Save(Global.ES3_Notify, false);
        Application.systemLanguage = SystemLanguage.Japanese;
        StartGame(true);
        Application.systemLanguage = SystemLanguage.English;
        Assert.Contains(AndroidNotificationCenter.Channels, c => c.Id == "myChannel");
        SoundMgr.SPlayBgm(1);
        AudioSource bgm = GameObject.Find("asBgm").GetComponent<AudioSource>();
        // With notifications off, pausing stops the BGM and schedules nothing.
        EngineLoop.SendApplicationPause(true);
        Assert.False(bgm.isPlaying);
        Assert.Empty(AndroidNotificationCenter.Scheduled);
        EngineLoop.SendApplicationPause(false);

        // The setting screen's toggles save a change and hand it on.
        Transform sys = GameObject.Find("SettingMgr").transform.Find("canvasSettingParent/canvasSetting/SettingSys");
        // Setting isOn alone must save Notify true and NightNotify false to ES3 and clear
        // NotifyMgr's private static midNightNotifiOn, which is read by reflection.
        var tgl = sys.Find("tglNotify").GetComponent<UnityEngine.UI.Toggle>();
        Assert.False(tgl.isOn);
        tgl.isOn = true;
        sys.Find("tglNightNotify").GetComponent<UnityEngine.UI.Toggle>().isOn = false;
        Assert.Equal((true, false), (ES3.Load<bool>(Global.ES3_Notify, false), ES3.Load<bool>(Global.ES3_NightNotify, true)));
        Assert.False((bool)typeof(NotifyMgr).GetField("midNightNotifiOn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        EngineLoop.SendApplicationPause(true);
        // Pausing now schedules exactly one notice at NextDayUtc, the next daily reset, with the
        // Japanese title and text chosen at the first start.
        AndroidNotification sent = AndroidNotificationCenter.Scheduled.Single().Notification;
        Assert.Equal(TimeUtils.NextDayUtc(), sent.FireTime);
        Assert.Equal(("報酬がたまっています！", "戻って放置報酬を受け取りましょう。"), (sent.Title, sent.Text));

        DateTime before = TimeUtils.Now();
        // The real sleep of over a second while paused must show in TimeUtils.Now after resume.
        // Resume also restarts the BGM and cancels the scheduled notice.
        System.Threading.Thread.Sleep(1100);
        EngineLoop.SendApplicationPause(false);
        Assert.True(bgm.isPlaying);
        Assert.Empty(AndroidNotificationCenter.Scheduled);
        Assert.True((TimeUtils.Now() - before).TotalSeconds >= 1);
    }

    [Fact]
    public void BackKeyClosesTheOpenScreenThenAsksAndQuitsWithASave()
    {
        StartGame(true);
        DataHandler.GoToStage(1, 4);
        NoticeMgr.SOpenNotice();
        EngineLoop.RunSeconds(1f);
        Canvas notice = GameObject.Find("NoticeMgr").transform.Find("canvasNoticeUIParent/canvasNoticeUI").GetComponent<Canvas>();
        Assert.True(notice.enabled);
        // The first Escape closes the open notice screen without asking to quit. Only the second
        // Escape, with nothing open, opens the two-button quit popup.
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.False(notice.enabled);
        Assert.Null(GameObject.Find("Popup2Button"));
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        Assert.Equal(LocalizationText.GetText("all_quitdo"), OpenPopupText("Popup2Button"));
        GameObject.Find("Popup2Button").GetComponent<IVPp2Button>().BtnYesPressed();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.IsQuit, 5f));
        // Before quitting, the local save must hold the current stage 104 under playUser.
        Assert.Equal(104, ES3.Load<nPlayUser>("playUser", Global.ES3_PlayDatas, null).curStage);

        // Data waiting for its server save is saved there before quitting.
        Restart();
        StartGame(false);
        DataHandler.GoToStage(1, 6);
        SingleMgr.CheckSaveData(true);
        Input.Press(KeyCode.Escape);
        EngineLoop.Step();
        GameObject.Find("Popup2Button").GetComponent<IVPp2Button>().BtnYesPressed();
        // With a server save pending, Yes shows the exit-save toast within a second and quits once
        // the save is done, so the server copy reads stage 106.
        Assert.True(EngineLoop.RunUntil(() => OpenPopupText("Toast1") == LocalizationText.GetText("msg_exitsave"), 1f));
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.IsQuit, 10f));
        Assert.Equal(106, ServerSave()["playUser"].Value<int>("curStage"));
    }

    [Fact]
    public void ALinkOpensItsSection()
    {
        StartGame(true);
        // MoveContent with EnhancePoint must open the enhance screen, which shows as its UI canvas
        // being enabled.
        SingleMgr.MoveContent(eEventMoveType.EnhancePoint);
        Assert.True(GameObject.Find("EnhanceMgr").transform.Find("canvasUiParent/canvasUi").GetComponent<Canvas>().enabled);
    }
}

/*
 * Tests of the notice board, the event list and its banners, event image caching, local and push
 * notifications, and the game clock's resets. Files written under strServerData set what the
 * game's requests get back, and EngineLoop runs frames until an answer arrives or a time limit
 * passes. The clock tests set network time with TimeUtils.SetNetworkTime and read the reset times,
 * the local time and the day from it. Dispose turns both notification settings back on, so a test
 * that switched one off leaves the next test unaffected.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Messaging;
using IVDataFormat;
using TMPro;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The notice board, event banners, local and push notifications and the game clock's resets,
/// against the server stand-in.
/// </summary>
public class NoticeTimeTests : GameTestBase
{
    public override void Dispose()
    {
        NotifyMgr.SetNotifiON(true);
        NotifyMgr.SetnightNotifiON(true);
        base.Dispose();
    }

    static string[] NoticeTitles(NoticeMgr mgr)
    {
        // Reads the first text of each visible scroller cell, inactive texts included, in cell
        // order.
        return mgr.GetComponentInChildren<EScrController>(true).scroller.ActiveCellViews
            .Select(c => c.GetComponentInChildren<TextMeshProUGUI>(true).text).ToArray();
    }

    void SetNotices(string json)
    {
        // notice.json under strServerData is what the board's notice request receives.
        File.WriteAllText(Path.Combine(strServerData, "notice.json"), json);
    }

    [Fact]
    public void NoticeBoardAsksTheServerOnceAndOpensANotice()
    {
        StartGame(true);
        // The language is set before opening so that titles come from the titleJA fields.
        LocalizationText.SetLanguage("JA");
        var mgr = GameObject.Find("NoticeMgr").GetComponent<NoticeMgr>();
        Canvas canvas = mgr.GetComponentInChildren<Canvas>(true);
        mgr.OpenNotice();
        Assert.True(canvas.enabled);
        // The answer arrives over several frames, so the test polls for up to 5 seconds until both
        // notices are in.
        Assert.True(EngineLoop.RunUntil(() => NoticeTitles(mgr).Length == 2, 5f));
        Assert.Equal(new[] { "メンテナンスのお知らせ", "イベントのお知らせ" }, NoticeTitles(mgr));
        Assert.False(canvas.transform.Find("txtNoNotice").gameObject.activeSelf);

        // A notice opens in detail and the board closes.
        NoticeCell cell = (NoticeCell)mgr.GetComponentInChildren<EScrController>(true).scroller.ActiveCellViews[1];
        // Pressing the second cell's button fills the detail title and text with that notice's
        // content.
        cell.GetComponentInChildren<Button>(true).Press();
        Assert.Equal("イベントのお知らせ", canvas.transform.Find("SvDetailTitle").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("交換イベントが始まりました。", canvas.transform.Find("SvDetail/txtDesc").GetComponent<TextMeshProUGUI>().text);
        mgr.CloseNotice();
        Assert.False(canvas.enabled);

        // The next open shows what it has; after SReLocalize it asks again.
        SetNotices("{\"sysNotice\":[{\"id\":3,\"titleEN\":\"New\",\"titleJA\":\"新着\"}]}");
        // The board keeps the list it already holds, so the new single notice does not appear
        // within 2 seconds. After SReLocalize, the next open asks again and gets it.
        mgr.OpenNotice();
        EngineLoop.RunSeconds(2f);
        Assert.Equal(2, NoticeTitles(mgr).Length);
        mgr.CloseNotice();
        NoticeMgr.SReLocalize();
        mgr.OpenNotice();
        Assert.True(EngineLoop.RunUntil(() => NoticeTitles(mgr).Length == 1, 5f));
        Assert.Equal("新着", NoticeTitles(mgr)[0]);
    }

    [Fact]
    public void EmptyNoticeAnswerKeepsTheBoardUsable()
    {
        StartGame(true);
        // An empty object has no sysNotice list. The board must show no cells, show the
        // txtNoNotice label and still close.
        SetNotices("{}");
        var mgr = GameObject.Find("NoticeMgr").GetComponent<NoticeMgr>();
        Canvas canvas = mgr.GetComponentInChildren<Canvas>(true);
        mgr.OpenNotice();
        EngineLoop.RunSeconds(2f);
        Assert.Empty(NoticeTitles(mgr));
        Assert.True(canvas.transform.Find("txtNoNotice").gameObject.activeSelf);
        mgr.CloseNotice();
        Assert.False(canvas.enabled);
    }

    /// <summary>
    /// Path of an event image in the asset folder under strServerData that image requests read
    /// from.
    /// </summary>
    string ServerImage(string name) { return Path.Combine(strServerData, "assets", "event", name); }

    [Fact]
    public void EventTabShowsItsBannerAndOpensTheEvent()
    {
        StartGame(true);
        // Before the events start, their tabs count down to the start.
        TimeUtils.SetNetworkTime(new DateTime(2025, 12, 31, 12, 0, 0, DateTimeKind.Utc), false);
        var mgr = UnityEngine.Object.FindObjectOfType<EventMgr>();
        mgr.OpenEventList();
        EventTab[] tabs = mgr.GetComponentsInChildren<EventTab>();
        Assert.Equal(3, tabs.Length);
        EventTab tab = tabs[0];
        // The evimg_ key in PlayerPrefs holds the stored image's hash version. It is set once the
        // file is saved in Events under strDataPath, and that file must match the source bytes.
        Assert.True(EngineLoop.RunUntil(() => PlayerPrefs.GetString("evimg_exchange.png", "") == "1", 5f));
        string local = Path.Combine(strDataPath, "Events", "exchange.png");
        Assert.Equal(File.ReadAllBytes(ServerImage("exchange.png")), File.ReadAllBytes(local));
        Image img = tab.transform.Find("EventImage").GetComponent<Image>();
        Assert.True(EngineLoop.RunUntil(() => img.sprite != null, 5f));
        // Before the start, LockEvent is shown and bgDoubleTime is hidden.
        Assert.Equal((true, false), (tab.transform.Find("LockEvent").gameObject.activeSelf, tab.transform.Find("bgDoubleTime").gameObject.activeSelf));

        // Closed, the tabs let their banners go; opened again once started, they show their timers.
        TimeUtils.SetNetworkTime(new DateTime(2027, 3, 1, 11, 30, 0, DateTimeKind.Utc), false);
        // Closing the list releases the tab's sprite, and reopening after the start loads it
        // again.
        mgr.CloseEventList();
        Assert.Null(img.sprite);
        mgr.OpenEventList();
        Assert.True(EngineLoop.RunUntil(() => img.sprite != null, 5f));
        Assert.Equal(3, mgr.GetComponentsInChildren<EventTab>().Length);
        Assert.Equal((false, true), (tab.transform.Find("LockEvent").gameObject.activeSelf, tab.transform.Find("bgDoubleTime").gameObject.activeSelf));
        Assert.Equal(8, img.sprite.texture.width);
        Assert.Equal("Exchange Event", tab.transform.Find("txtTabTitle").GetComponent<TextMeshProUGUI>().text);
        // Both periods count down from the set network time to their ends, and the shop period
        // runs three days longer than the drop period.
        Assert.Equal("Drop period : 304d 12h", tab.transform.Find("bgDoubleTime/txtTabLimitTime").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Shop period : 307d 12h", tab.transform.Find("bgDoubleTime/txtTabLimitShopTime").GetComponent<TextMeshProUGUI>().text);

        // The opened event reuses the tab's sprite and shows the same shop timer text as the tab.
        tab.BtnOpenEvent();
        Transform ev = mgr.transform.Find("canvasUiParent/canvasUi");
        Assert.True(ev.GetComponent<Canvas>().enabled);
        Assert.Same(img.sprite, ev.Find("imgEvent").GetComponent<Image>().sprite);
        Assert.Equal("Collect event tokens and trade them for rewards.", ev.Find("txtExplain").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Shop period : 307d 12h", ev.Find("ShopTimer/txtTimer").GetComponent<TextMeshProUGUI>().text);

        // Once the events have ended, a new list holds no tab.
        TimeUtils.SetNetworkTime(new DateTime(2028, 1, 1, 0, 0, 0, DateTimeKind.Utc), false);
        // A new EventMgr created after both periods have ended builds no tabs, inactive ones
        // included.
        var later = Make<EventMgr>();
        later.OpenEventList();
        Assert.Empty(later.GetComponentsInChildren<EventTab>(true));
    }

    [Fact]
    public void EventImageIsDownloadedOnlyWhenItsHashChangesOrItsFileIsGone()
    {
        StartGame(true);
        // The server's image changes to one 16 pixels wide, its hash stays.
        byte[] wide = File.ReadAllBytes(ServerImage("attend7.png"));
        wide[19] = 16;
        File.WriteAllBytes(ServerImage("attend7.png"), wide);
        Sprite got = null;
        // The first request downloads because nothing is stored locally yet.
        SvConnectManager.Instance.RequestEventImage("attend7.png", s => got = s);
        Assert.True(EngineLoop.RunUntil(() => got != null && got.texture.width == 16, 5f));
        // A changed source file with an unchanged hash must not be downloaded again, so the second
        // request still gets width 16 from the stored copy.
        wide[19] = 32;
        File.WriteAllBytes(ServerImage("attend7.png"), wide);
        got = null;
        SvConnectManager.Instance.RequestEventImage("attend7.png", s => got = s);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(16, got.texture.width);

        // Deleting the local copy forces a download even though the hash is unchanged.
        File.Delete(Path.Combine(strDataPath, "Events", "attend7.png"));
        SvConnectManager.Instance.RequestEventImage("attend7.png", s => got = s);
        Assert.True(EngineLoop.RunUntil(() => got.texture.width == 32, 5f));

        wide[19] = 8;
        File.WriteAllBytes(ServerImage("attend7.png"), wide);
        // A new ImgList with HashVersion 2, loaded by RequestEventImageList(true), makes the next
        // request download again and record "2" in PlayerPrefs.
        File.WriteAllText(Path.Combine(strServerData, "assets", "ImgList.txt"), "{\"items\": [{\"Name\": \"attend7.png\", \"HashVersion\": \"2\"}]}");
        SvConnectManager.Instance.RequestEventImageList(true);
        EngineLoop.RunSeconds(1f);
        SvConnectManager.Instance.RequestEventImage("attend7.png", s => got = s);
        Assert.True(EngineLoop.RunUntil(() => got.texture.width == 8, 5f));
        Assert.Equal("2", PlayerPrefs.GetString("evimg_attend7.png", ""));
    }

    [Fact]
    public void MissingServerImageIsNotKeptAndIsAskedAgain()
    {
        StartGame(true);
        byte[] png = File.ReadAllBytes(ServerImage("attend7.png"));
        // With the source file gone, the request records no hash and writes no local file, so a
        // later request tries again and succeeds.
        File.Delete(ServerImage("attend7.png"));
        string local = Path.Combine(strDataPath, "Events", "attend7.png");
        SvConnectManager.Instance.RequestEventImage("attend7.png", s => { });
        EngineLoop.RunSeconds(2f);
        Assert.Equal("", PlayerPrefs.GetString("evimg_attend7.png", ""));
        Assert.False(File.Exists(local));

        File.WriteAllBytes(ServerImage("attend7.png"), png);
        SvConnectManager.Instance.RequestEventImage("attend7.png", s => { });
        Assert.True(EngineLoop.RunUntil(() => File.Exists(local), 5f));
    }

    [Fact]
    public void NightNotificationsWaitForTheNightSetting()
    {
        // 16:00 UTC is 01:00 in Korea, inside the night from 00:00 to 03:00.
        var night = new DateTime(2027, 3, 1, 16, 0, 0, DateTimeKind.Utc);
        // With the night flag off, nothing is scheduled for a time inside the night. With it on,
        // the notification titled t goes through.
        NotifyMgr.SSendLocalNotification(true, false, false, night);
        Assert.Empty(AndroidNotificationCenter.Scheduled);
        NotifyMgr.SSendLocalNotification(true, true, false, night, "t", "m");
        Assert.Equal("t", AndroidNotificationCenter.Scheduled.Single().Notification.Title);
    }

    [Fact]
    public void PushMessageIsShownAsALocalNotification()
    {
        StartGame(true);
        var notify = UnityEngine.Object.FindObjectOfType<NotifyMgr>();
        // One message carries a notification block and the other only title and body data keys.
        // Both become local notifications on myChannel, with title and text taken from whichever
        // part is present.
        notify.OnMessageReceived(null, new MessageReceivedEventArgs(new FirebaseMessage { Notification = new FirebaseNotification { Title = "Hello", Body = "A gift" } }));
        notify.OnMessageReceived(null, new MessageReceivedEventArgs(new FirebaseMessage { Data = { ["title"] = "Data", ["body"] = "Only data" } }));
        Assert.Equal(new[] { "Hello: A gift", "Data: Only data" }, AndroidNotificationCenter.Scheduled.Select(n => n.Notification.Title + ": " + n.Notification.Text));
        Assert.All(AndroidNotificationCenter.Scheduled, n => Assert.Equal("myChannel", n.ChannelId));
    }

    [Fact]
    public void ResetTimesFollowTheServerClockAndAJumpPastOneRunsTheNewDayOnce()
    {
        StartGame(true);
        // Wednesday 00:30 UTC still belongs to Tuesday's game day.
        TimeUtils.SetNetworkTime(new DateTime(2027, 3, 31, 0, 30, 0, DateTimeKind.Utc), false);
        // The next daily reset is at 01:00 UTC the same day plus a delay of 0 to 9 seconds. The
        // weekly reset falls on the following Monday and the monthly reset on the 1st, each with
        // the same delay.
        double delay = (TimeUtils.NextDayUtc() - new DateTime(2027, 3, 31, 1, 0, 0)).TotalSeconds;
        Assert.InRange(delay, 0, 9);
        Assert.Equal(new DateTime(2027, 4, 5, 1, 0, (int)delay), TimeUtils.NextWeekUtc());
        Assert.Equal(new DateTime(2027, 4, 1, 1, 0, (int)delay), TimeUtils.NextMonthUtc());
        // From 00:30 the time left is 30 minutes, or 1800 seconds, plus the delay.
        Assert.Equal(TimeSpan.FromSeconds(1800 + delay), TimeUtils.ToNextDayRemain());
        // NowLocal runs 9 hours ahead of the UTC network time.
        Assert.Equal(new DateTime(2027, 3, 31, 9, 30, 0), TimeUtils.NowLocal());
        Assert.Equal(fDays.Wednesday, TimeUtils.GetCurDays());

        // A long frame moves the clock past the reset at once.
        TimeUtils.SetNetworkTime(new DateTime(2027, 3, 31, 0, 59, 59, DateTimeKind.Utc), false);
        DataHandler.AddRecord(eCondition.RenameCnt, 2);
        // From one second before the reset, 11 seconds crosses it in one step. The daily record
        // clears at once, and NextDayUtc moves a day on.
        TimeUtils.AddNowSec(11);
        Assert.Equal(0, DataHandler.GetDailyRecord().renameCnt);
        Assert.Equal(new DateTime(2027, 4, 1, 1, 0, (int)delay), TimeUtils.NextDayUtc());
        // A record made after the jump is still there after 3 seconds of frames, so the new day
        // ran only once.
        DataHandler.AddRecord(eCondition.RenameCnt, 1);
        EngineLoop.RunSeconds(3f);
        Assert.Equal(1, DataHandler.GetDailyRecord().renameCnt);
    }
}

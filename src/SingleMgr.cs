/*
 * Keeps one long-lived manager object that starts the app, counts game time, sends saves to the
 * server and handles Firebase sign-in. Update turns unscaled frame time into whole seconds. It
 * moves the game clock forward and drives per-second tickers, with checks each minute and about
 * every five minutes for records, badges, auto-save, update notices and auto sleep. Server saves
 * go through SaveDataToServer; flags set by the SaveData* wrappers before the post choose which
 * follow-up the success or failure callback runs. At startup Init runs first, then InitializeSDK,
 * whose Firebase dependency check waits a second and then restores a stored login or shows the
 * login UI. The popup and toast helpers send messages to the in-game UI while playing, and
 * otherwise to the main screen.
 */
using DG.Tweening;
using Firebase.Auth;
using Firebase.Extensions;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class SingleMgr : MonoBehaviour
{
    static SingleMgr instance;
    /// <summary>
    /// Looks for a component already in the scene first. Only when none exists does it build a new
    /// GameObject with the component and mark it to survive scene loads. A component found in the
    /// scene is not marked DontDestroyOnLoad here.
    /// </summary>
    public static SingleMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SingleMgr)) as SingleMgr;
            }

            if (instance == null)
            {
                GameObject go = new GameObject("SingleManager");
                instance = go.AddComponent<SingleMgr>();
                DontDestroyOnLoad(go);
            }

            return instance;
        }
    }

    /// <summary>
    /// Runs the same scene search as Instance but never creates an object. It returns true when no
    /// component exists, so CheckSaveData can skip saving instead of spawning a manager.
    /// </summary>
    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(SingleMgr)) as SingleMgr;
        }

        return instance == null;
    }

    /// <summary>
    /// Only drops the cached reference and does not destroy the GameObject, so the next Instance or
    /// IsNull call can find the same component again through the scene search.
    /// </summary>
    public static void RemoveInstance()
    {
        if (instance == null)
        {
            return;
        }

        instance = null;
    }

    /// <summary>
    /// The values have a gap (8 and 9); this class itself only ever assigns Logout and Login.
    /// </summary>
    public enum eUserState
    {
        Logout = 0,
        Login = 1,
        Refreshing = 8,
        Loading = 9
    }

    /// <summary>
    /// Mixes two roles: AUTH_ members name a sign-in provider, which is stored under the "login"
    /// key, and LOGIN_ members are result codes. Several share numbers, for example AUTH_GUEST and
    /// LOGIN_SUCC are both 1 and AUTH_APPLE and LOGIN_CANCEL are both 3, so a value's meaning
    /// depends on which parameter of AuthResult carries it.
    /// </summary>
    public enum eLoginType
    {
        AuthEmpty = -1,
        AUTH_NONE = 0,
        AUTH_GUEST = 1,
        AUTH_GOOGLE = 2,
        AUTH_APPLE = 3,
        AUTH_FACEBOOK = 4,
        AUTH_TWITTER = 5,
        LOGIN_SUCC = 1,

        // cancel
        LOGIN_CANCEL = 3,
        LOGIN_CANCEL_A = 2,
        LOGIN_CANCEL_USER = 0,

        // sign error
        LOGIN_FAIL_PRE = -1,
        LOGIN_FAIL_A = -2,
        LOGIN_FAIL = -3,
        LOGIN_FAIL_TOKEN_NULL = -4,
        LOGIN_FAIL_TOKEN_ERROR = -5,
        LOGIN_FAIL_TASK_NULL = -6,
        LOGIN_FAIL_TASK_ERROR = -7,
        LOGIN_FAIL_SIGNIN_NULL = -8,
        LOGIN_FAIL_SIGNIN_ERROR = -9,
        
        LOGIN_NONE = -99
    }
    public const int I_Server = 3;
    static FirebaseAuth auth;

    /// <summary>
    /// These static flags outlive any change of instance. B_INIT guards Init and B_INIT_SDK guards
    /// InitializeSDK. B_PLAY gates the per-second game updates and picks the popup host.
    /// B_DataSaving blocks a second server save while one is in flight.
    /// </summary>
    static bool B_INIT = false;
    static bool B_INIT_SDK = false;
    static bool B_PLAY = false;
    static bool B_PAUSE = false;
    static bool B_DataSaving = false;
    static bool B_CheckTime = false;

    /// <summary>
    /// The setters are private, so only AuthResult, CheckLoginUser and ResetAll change the login
    /// identity and state.
    /// </summary>
    public static eUserState UserState{ get; private set; }
    public static string UserID { get; private set; }
    public static string UserToken { get; private set; }
    public static bool IsNeedAttend { get; private set; }
    /// <summary>
    /// Set by a forced CheckSaveData and cleared only by a successful save, so a failed or skipped
    /// save leaves it pending for the next check.
    /// </summary>
    public static bool IsNeedSave { get; private set; }
    public static bool B_NewDay { get; private set; }

    public static bool B_Attending { get; private set; }
    public static int I_OfflineTime = 0;

    public const string MDT_ALL = "all";
    public const string MDT_OSType = "android";
    public const string MDT_Noti = "notilive";
    public const string MDK_NotiKey = "show_notibar";
    public const string MDK_NotiValue = "Value";
    public const string MDK_Key = "Key";
    public const string MDK_Value = "Value";
    public const string MDK_Msg = "msg";
    public const string MDK_ReInitNotice = "reinit_notice";
    public const string MDK_ReInitText = "reinit_text";
    public const string MDK_ReInitImg = "reinit_img";
    public const string MDK_Exit = "exit";
    public const string MDK_Kill = "kill";
    public static bool B_CCheck = false;
    public static bool B_AttendShow = false;

    static string strPushToken = null;

    /// <summary>
    /// Reads the stored language with -1 as the default, so a negative value means nothing has been
    /// saved yet. On that first run it keeps Japanese or Korean if the device uses it and otherwise
    /// picks English, then saves the choice. Example: a device set to French stores English, and
    /// later calls return English even if the device language changes.
    /// </summary>
    public static SystemLanguage GetSavedLanguage()
    {
        SystemLanguage curLang = (SystemLanguage)ES3.Load<int>("language", -1);
        if ((int)curLang < 0)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Japanese:
                    curLang = SystemLanguage.Japanese;
                    break;
                case SystemLanguage.Korean:
                    curLang = SystemLanguage.Korean;
                    break;
                default:
                    curLang = SystemLanguage.English;
                    break;
            }
            ES3.Save<int>("language", (int)curLang);
        }

        return curLang;
    }

    /// <summary>
    /// Maps the language to a two-letter code. Every language except Japanese and Korean falls back
    /// to "EN".
    /// </summary>
    public static void SetLanguage(SystemLanguage ilang)
    {
        switch (ilang)
        {
            case SystemLanguage.Japanese:
                LocalizationText.SetLanguage("JA");
                break;
            case SystemLanguage.Korean:
                LocalizationText.SetLanguage("KO");
                break;
            default:
                LocalizationText.SetLanguage("EN");
                break;
        }
    }

    /// <summary>
    /// Runs once until ResetAll clears B_INIT. It caps the frame rate at 60, stops running in the
    /// background, turns off multi-touch and keeps the screen awake. It builds the device ID by
    /// putting 'G' in front of the device identifier, then applies the saved language.
    /// </summary>
    public void Init()
    {
        if(B_INIT)
        {
            return;
        }
        B_INIT = true;
        Application.runInBackground = false;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Input.multiTouchEnabled = false;
        SvConnectManager.DeviceID = 'G' + SystemInfo.deviceUniqueIdentifier;
        UserState = eUserState.Logout;
        SetLanguage(GetSavedLanguage());
    }

    /// <summary>
    /// Clears the login identity and run flags, including B_INIT so Init can run again. B_INIT_SDK,
    /// B_DataSaving, IsNeedSave and the Update counters keep their values.
    /// </summary>
    public void ResetAll()
    {
        UserID = null;
        UserToken = null;
        UserState = eUserState.Logout;
        B_PAUSE = false;
        B_PLAY = false;
        B_INIT = false;
        B_NewDay = false;
        B_Attending = false;
        B_CheckTime = false;
        B_AttendShow = false;
    }

    /// <summary>
    /// The Firebase check is asynchronous, so ad and purchase setup starts before the login check
    /// finishes.
    /// </summary>
    public void InitializeSDK()
    {
        if (B_INIT_SDK)
        {
            return;
        }
        B_INIT_SDK = true;
        Debug.Log("Initialize SDK");
        InitFirebase();
        AdsMgr.SInit();
        IapMgr.SInit();
    }

    /// <summary>
    /// Only clears the flag, which lets InitializeSDK run its setup again.
    /// </summary>
    public void FinalizeSDK()
    {
        if(!B_INIT_SDK)
        {
            return;
        }
        B_INIT_SDK = false;
    }

    /// <summary>
    /// The flag is inverted: true means no ad pause. SetAdsPause(true) stops the per-second game
    /// tickers and touch counting in Update, while the game clock keeps advancing.
    /// </summary>
    bool bNotAdsPause = true;
    public void SetAdsPause(bool badspause)
    {
        bNotAdsPause = !badspause;
    }

    bool bPause = false;
    /// <summary>
    /// Invoked 0.2 seconds after a resume while playing. It zeroes fTick, so any fraction left from
    /// before the pause is dropped, and then lets Update count again. Sound settings are reloaded
    /// only when not in sleep mode.
    /// </summary>
    public void PauseOff()
    {
        fTick = 0f;
        bPause = false;
        if(!SleepModeMgr.GetIsSleep())
        {
            SettingMgr.SLoadSettingSound();
        }
    }

    /// <summary>
    /// On pause it sets bPause, so Update stops, and pauses the music. While playing it also sends
    /// the end notification and saves the device time. On resume without play it just clears
    /// bPause. While playing it cancels notifications, recalculates the time, checks hot time and
    /// leaves Update halted until PauseOff runs.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            // A PauseOff still pending from a quick earlier resume would otherwise clear bPause
            // while the app is suspended.
            CancelInvoke("PauseOff");
            bPause = true;
            SoundMgr.SPauseBgm();
            if(!B_PLAY)
            {
                return;
            }
            GameUIMgr.SPrintTestLog("PAUSE");
            SoundMgr.PrintBgmLog();
            NotifyMgr.SSendEndNoti();
            TimeUtils.SaveDeviceTime();
        }
        else
        {
            SoundMgr.SResumeBgm();
            if(!B_PLAY)
            {
                bPause = false;
                return;
            }
            GameUIMgr.SPrintTestLog("REPLAY");
            SoundMgr.PrintBgmLog();
            // B_CheckTime is true only during the time recalculation and hot-time check; nothing
            // in this class reads it.
            B_CheckTime = true;
            NotifyMgr.SCancelAllNotification();
            TimeUtils.ReCalcNow();
            EventMgr.CheckHotTimeOnOff();
            B_CheckTime = false;
            Invoke("PauseOff", 0.2f);
        }
    }

    /// <summary>
    /// iTimeSave counts seconds since the last save started, and SaveDataToServer resets it.
    /// iMinCount counts seconds toward the next minute. iTouchCount counts awake seconds of play
    /// without a touch.
    /// </summary>
    int iTimeSave = 0;
    int iMinCount = 0;
    int iTouchCount = 0;

    float fTick = 0f;

    /// <summary>
    /// Sets how often Update checks for updates: when true, once a minute; when false, together
    /// with the five-minute save.
    /// </summary>
    bool isUpdateAlart = false;

    /// <summary>
    /// Reads the cached instance field directly, so an instance must already be cached through
    /// Instance or IsNull before this is called. ChangeAlartFalse has the same need.
    /// </summary>
    public static void ChangeAlartTrue()
    {
        if (!instance.isUpdateAlart)
        {
            instance.isUpdateAlart = true;
        }
    }

    public static void ChangeAlartFalse()
    {
        if (instance.isUpdateAlart)
        {
            instance.isUpdateAlart = false;
        }
    }

    /// <summary>
    /// Returns at once while bPause is set. Unscaled time is used, so changes to Time.timeScale do
    /// not speed up or stop the counting.
    /// </summary>
    private void Update()
    {
        if(bPause)
        {
            return;
        }
        fTick += Time.unscaledDeltaTime;
        if(fTick >= 1f)
        {
            // Whole seconds are used up in one step after a frame stall. Example: fTick 2.7 gives
            // cntsec 2, leaves 0.7, moves the clock 2 seconds and adds 2 to both counters. fTick
            // 1.3 takes the one-second path and leaves 0.3.
            int cntsec = (int)fTick;
            if (cntsec > 1)
            {
                fTick -= cntsec;
                TimeUtils.AddNowSec(cntsec);
                iMinCount += cntsec;
                iTimeSave += cntsec;
            }
            else
            {
                fTick -= 1f;
                TimeUtils.AddNowSec1();
                iMinCount++;
                iTimeSave++;
            }

            // These tickers run once per pass no matter how many seconds were used up, so a
            // 2-second catch-up ticks them only once.
            if (bNotAdsPause && B_PLAY)
            {
                AdBuffMgr.SUpdateOneSec();
                ShopMgr.SUpdateOneSec();
                PassMgr.SUpdateOneSec();
                BattleMgr.UpdateDpsOneSec();
                if (!SleepModeMgr.GetIsSleep())
                {
                    // Idle time grows only while awake; sleep mode resets it to 0 on each tick.
                    iTouchCount++;
                }
                else
                {
                    iTouchCount = 0;
                }
            }

            // The counter is set to 0 instead of reduced by 60, so extra seconds are dropped.
            // Example: 59 plus a 3-second step gives 62, and the counter restarts at 0, not 2.
            if (iMinCount >= 60)
            {
                iMinCount = 0;
                if (bNotAdsPause && B_PLAY)
                {
                    DataHandler.AddRecord(IVDataFormat.eCondition.PlayTimeM, 1);
                    BagMgr.SSetBadge();
                    PassMgr.SSetBadge(true);
                    EventMgr.CheckHotTimeOnOff();
                }

                // Runs every minute whenever the alert flag is set, whether or not the game is in
                // play or paused for ads.
                if (isUpdateAlart)
                {
                    TryUpdateCheck();
                }
            }

            if (bNotAdsPause && B_PLAY)
            {
                // About five minutes of play. SaveDataToServer resets iTimeSave only once a save
                // actually starts. If a save is already in flight or the connection manager is
                // busy or absent, this block runs again every second, along with the achievement,
                // badge and update checks, until a save starts.
                if (iTimeSave >= 300)
                {
                    CheckSaveData(true);
                    DataHandler.CheckAllAchivement();
                    ProfileMgr.SSetBadge();
                    if (!isUpdateAlart)
                    {
                        TryUpdateCheck();
                    }
                }
                // Puts the game to sleep after 300 awake seconds without a touch, but only if auto
                // sleep is on. The count keeps rising after 300, so the check repeats each second
                // until a touch or sleep mode resets it.
                if(iTouchCount >= 300)
                {
                    if (!SleepModeMgr.GetIsSleep() && SleepModeMgr.SGetAutoSleep())
                    {
                        SleepModeMgr.SOnSleep();
                    }
                }
            }
        }

        // Checked every frame, not just on whole seconds. A press of the primary mouse button or a
        // first touch restarts the idle count.
        if(bNotAdsPause && B_PLAY && Input.GetMouseButtonDown(0))
        {
            iTouchCount = 0;
        }
    }

    /// <summary>
    /// Requests "game/info" and expects an IVDataFormat.dGame. A success goes to AUpdateCheckSucc,
    /// and AUpdateCheckFail does nothing with a failure.
    /// </summary>
    private void TryUpdateCheck()
    {
        SvConnectManager.Instance.RequestSvGet(true, 2, IVServerFormat.UrlApi.GetUrl("game/info"), typeof(IVDataFormat.dGame),
                AUpdateCheckSucc, AUpdateCheckFail, false);
    }

    private void AUpdateCheckFail(IVServerFormat.SvError error)
    {
    }

    /// <summary>
    /// A null result, or one of another type, is sent to the empty failure handler. Otherwise it
    /// stores the notice flag, start time and message, then asks DataHandler to handle the notice.
    /// </summary>
    private void AUpdateCheckSucc(object result)
    {
        IVDataFormat.dGame bdata = result as IVDataFormat.dGame;
        if (bdata == null)
        {
            AUpdateCheckFail(new IVServerFormat.SvError(IVServerFormat.eErrorCode.NULL_OR_EMPTY));
            return;
        }
        DataHandler.SetUpdateNoticeInfo(bdata.isNotice, bdata.updateStartAt, bdata.updateMsg);
        DataHandler.isUpdateNotice();
    }

    /// <summary>
    /// Sets the new-day and attendance flags before the resets. The pass manager is reset only when
    /// DataHandler.ResetPass returns true, and shop data is reset before the shop manager
    /// refreshes.
    /// </summary>
    public static void ProcessNewDay()
    {
        B_NewDay = true;
        IsNeedAttend = true;
        if (DataHandler.ResetPass())
        {
            PassMgr.SResetPass();
        }
        DataHandler.ResetShop();
        ShopMgr.SResetShop();
        QuestMgr.SRefreshQuest();
        AttendMgr.AttendReckeck();
        EventMgr.HotTimeTimerSet();
    }

    /// <summary>
    /// Starting play cancels pending notifications. Stopping play only clears the flag, which
    /// switches off the per-second updates and sends popups to the main screen.
    /// </summary>
    public static void SetPlay(bool bplay)
    {
        B_PLAY = bplay;
        if(bplay)
        {
            NotifyMgr.SCancelAllNotification();
        }
    }

    /// <summary>
    /// A forced call marks a save as needed. The save starts only when a manager exists, no save is
    /// in flight and the connection manager counts no other save. Otherwise IsNeedSave stays true
    /// and a later call tries again. Example: a call with false while nothing is pending does
    /// nothing.
    /// </summary>
    public static void CheckSaveData(bool bforce)
    {
        if(bforce)
        {
            IsNeedSave = true;
        }
        if(IsNeedSave)
        {
            if(IsNull() || B_DataSaving)
            {
                return;
            }
            if(SvConnectManager.DataSavingCount>0)
            {
                IsNeedSave = true;
                return;
            }
            Instance.SaveDataToServer();
        }
    }

    /// <summary>
    /// Returns silently while a save is in flight. A flag a SaveData* wrapper set just before is
    /// then handled by that earlier save's callback, using that save's result.
    /// </summary>
    void SaveDataToServer()
    {
        if (B_DataSaving || SvConnectManager.IsNull())
        {
            return;
        }
        B_DataSaving = true;
        // Resetting here, once the guards are passed, is what stops Update's five-minute branch
        // from running again every second.
        iTimeSave = 0;
        IVDataFormat.nSaveData adata = new IVDataFormat.nSaveData();
        // DataHandler prepares and saves locally first; only then are its current values read into
        // the payload.
        DataHandler.OnSaveDataServer();
        DataHandler.SaveData();
        adata.playCurrency = DataHandler.Goods;
        adata.playUser = DataHandler.PlayData;
        adata.playBox = DataHandler.GetBoxPlayDatas();
        adata.playUserInfo = IVDataFormat.nUserInfo.GetMyInfo();
        adata.playRecordDaily = DataHandler.GetDailyRecord();
        adata.playRecordTotal = DataHandler.GetTotalRecord();
        adata.playEventRoulette = DataHandler.GetPlayEventRoulette();
        adata.playEventRaise = DataHandler.GetPlayEventRaise();
        adata.playEventTrade = DataHandler.GetPlayEventTrade();
        adata.playRecordDaily = DataHandler.GetDailyRecord();
        adata.playRecordTotal = DataHandler.GetTotalRecord();
        // Posts to "user/save" and expects an IVDataFormat.nSaveReturn back; the two callbacks
        // below handle the result.
        SvConnectManager.Instance.RequestSvPost(true, 0, IVServerFormat.UrlApi.GetUrl("user/save"),
            typeof(IVDataFormat.nSaveReturn), ASaveDataSucc, ASaveDataFail, adata, true);
    }
    /// <summary>
    /// Each flag is set by one SaveData* wrapper and tells the callbacks which follow-up to run.
    /// Each quest id slot holds one value, so two daily-quest saves before a callback keep only the
    /// later id.
    /// </summary>
    bool bWaitBagConsume = false;
    bool bWaitPointEnhanceConsume = false;
    bool bWaitTradeConsume = false;
    bool bWaitRaiseConsume = false;
    bool bWaitRouletteConsume = false;
    bool bWaitSetting = false;
    bool bMission = false;
    bool bDailyQuest = false;
    bool bRepeatQuest = false;
    bool bGrowQuest = false;
    int dQuestId = 0;
    int rQuestId = 0;
    int rQuestCount = 0;
    int gQuestId = 0;
    /// <summary>
    /// Clears B_DataSaving but leaves IsNeedSave set, so the next CheckSaveData tries again. The
    /// bag and point-enhance follow-ups still run on failure, settings are told the save failed,
    /// and the other waiting flags are cleared without their follow-ups.
    /// </summary>
    private void ASaveDataFail(IVServerFormat.SvError error, object request)
    {
        B_DataSaving = false;
        if (bWaitBagConsume)
        {
            bWaitBagConsume = false;
            BagMgr.SUseConsumeSv();
        }
        if (bWaitPointEnhanceConsume)
        {
            bWaitPointEnhanceConsume = false;
            EnhanceMgr.SAPointEnhance();
        }
        if (bWaitTradeConsume)
        {
            bWaitTradeConsume = false;
        }
        if (bWaitRaiseConsume)
        {
            bWaitRaiseConsume = false;
        }
        if (bWaitSetting)
        {
            bWaitSetting = false;
            SettingMgr.SSaveFail();
        }
        // Clearing this ends the waiting loop in GameFinishSvSaveProcess, so the app quits even
        // when the server save failed.
        if(bWaitFinish)
        {
            bWaitFinish = false;
        }
        if (bMission)
        {
            bMission = false;
        }
        if (bDailyQuest)
        {
            bDailyQuest = false;
        }
        if (bRepeatQuest)
        {
            bRepeatQuest = false;
        }
        if (bGrowQuest)
        {
            bGrowQuest = false;
        }
    }

    /// <summary>
    /// A result that is not an nSaveReturn goes down the failure path. Otherwise it updates the
    /// mail count, clears both saving flags and runs each pending follow-up in a fixed order.
    /// </summary>
    private void ASaveDataSucc(object result, object request)
    {
        IVDataFormat.nSaveReturn bdata = result as IVDataFormat.nSaveReturn;
        if (bdata == null)
        {
            ASaveDataFail(new IVServerFormat.SvError(IVServerFormat.eErrorCode.NULL_OR_EMPTY), request);
            return;
        }
        DataHandler.SetMailCount(bdata.mailCount);
        B_DataSaving = false;
        IsNeedSave = false;
        if (bWaitBagConsume)
        {
            bWaitBagConsume = false;
            BagMgr.SUseConsumeSv();
        }
        if (bWaitPointEnhanceConsume)
        {
            bWaitPointEnhanceConsume = false;
            EnhanceMgr.SAPointEnhance();
        }
        if (bWaitTradeConsume)
        {
            bWaitTradeConsume = false;
            EventMgr.SSVTradeTry();
        }
        if (bWaitRaiseConsume)
        {
            bWaitRaiseConsume = false;
        }
        if (bWaitSetting)
        {
            bWaitSetting = false;
            SettingMgr.SSaveSucc();
        }
        if (bWaitFinish)
        {
            bWaitFinish = false;
        }
        if (bMission)
        {
            bMission = false;
            MissionMgr.SClearMission();
        }
        if (bDailyQuest)
        {
            bDailyQuest = false;
            QuestMgr.SClearDailyQuest(dQuestId);
        }
        if (bRepeatQuest)
        {
            bRepeatQuest = false;
            QuestMgr.SClearRepeatQuest(rQuestId, rQuestCount);
        }
        if (bGrowQuest)
        {
            bGrowQuest = false;
            EventMgr.SClearGrowMissionQuest(gQuestId);
        }
    }

    /// <summary>
    /// Each wrapper sets its flag and calls SaveDataToServer directly. This skips the CheckSaveData
    /// guards: the DataSavingCount check and the IsNeedSave bookkeeping.
    /// </summary>
    public static void SaveDataBagConsume()
    {
        Instance.bWaitBagConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataPointEnhanceConsume()
    {
        Instance.bWaitPointEnhanceConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventTradeConsume()
    {
        Instance.bWaitTradeConsume = true;
        Instance.SaveDataToServer();
    }
    public static void SaveDataEventRaiseConsume()
    {
        Instance.bWaitRaiseConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataEventRouletteConsume()
    {
        Instance.bWaitRouletteConsume = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataSetting()
    {
        Instance.bWaitSetting = true;
        Instance.SaveDataToServer();
    }

    public static void SaveDataMission()
    {
        Instance.bMission = true;
        Instance.SaveDataToServer();
    }
    public static void SaveDataDQuest(int id)
    {
        Instance.bDailyQuest = true;
        // The Instance call just before has cached the field, so the lowercase instance points to
        // the same object.
        instance.dQuestId = id;
        Instance.SaveDataToServer();
    }
    public static void SaveDataRQuest(int id, int cnt)
    {
        Instance.bRepeatQuest = true;
        instance.rQuestId = id;
        instance.rQuestCount = cnt;
        Instance.SaveDataToServer();
    }
    public static void SaveDataGQuest(int id)
    {
        Instance.bGrowQuest = true;
        instance.gQuestId = id;
        Instance.SaveDataToServer();
    }

    /// <summary>
    /// Sends a navigation target to the manager that owns it. Most managers get the value itself,
    /// while the treasure and ad-buff handlers take no argument. Values not listed do nothing.
    /// </summary>
    public static void MoveContent(IVDataFormat.eEventMoveType content)
    {
        switch(content)
        {
            case IVDataFormat.eEventMoveType.EnhnaceGold:
            case IVDataFormat.eEventMoveType.EnhancePoint:
            case IVDataFormat.eEventMoveType.EnhanceAwakne:
                EnhanceMgr.SMoveEnhance(content);
                break;
            case IVDataFormat.eEventMoveType.SummonWeapon:
            case IVDataFormat.eEventMoveType.SummonArmor:
            case IVDataFormat.eEventMoveType.SummonAcc:
            case IVDataFormat.eEventMoveType.SummonTreasure:
                GachaMgr.SMoveGacha(content);
                break;
            case IVDataFormat.eEventMoveType.BagWeapon:
            case IVDataFormat.eEventMoveType.BagArmorCape:
            case IVDataFormat.eEventMoveType.BagArmorHat:
            case IVDataFormat.eEventMoveType.BagArmorShoes:
            case IVDataFormat.eEventMoveType.BagAccEar:
            case IVDataFormat.eEventMoveType.BagAccNeck:
            case IVDataFormat.eEventMoveType.BagAccRing:
            case IVDataFormat.eEventMoveType.BagConsume:
                BagMgr.SMoveBag(content);
                break;
            case IVDataFormat.eEventMoveType.BagTreasure:
            case IVDataFormat.eEventMoveType.BagTreasureR:
                TreasureMgr.SopenTreasure();
                break;
            case IVDataFormat.eEventMoveType.skillActive:
            case IVDataFormat.eEventMoveType.skillPassive:
                SkillMgr.SMoveSkill(content);
                break;
            case IVDataFormat.eEventMoveType.pet:
            case IVDataFormat.eEventMoveType.petSprit:
                PetMgr.SMovePet(content);
                break;
            case IVDataFormat.eEventMoveType.DgGold:
            case IVDataFormat.eEventMoveType.DgStone:
            case IVDataFormat.eEventMoveType.DgAwaken:
            case IVDataFormat.eEventMoveType.DgPet:
                DungeonMgr.SMoveDungeon(content);
                break;
            case IVDataFormat.eEventMoveType.ProfileIcon:
            case IVDataFormat.eEventMoveType.ProfileTitleBattle:
            case IVDataFormat.eEventMoveType.ProfileTitleEquip:
            case IVDataFormat.eEventMoveType.ProfileTitleSummon:
            case IVDataFormat.eEventMoveType.ProfileTitleDungeon:
            case IVDataFormat.eEventMoveType.ProfileTitleEtc:
                ProfileMgr.SMoveProfile(content);
                break;
            case IVDataFormat.eEventMoveType.AdBuff:
                AdBuffMgr.SMoveAdbuff();
                break;
            case IVDataFormat.eEventMoveType.Attend:
                AttendMgr.SMoveAttend(content);
                break;
            case IVDataFormat.eEventMoveType.SettingSys:
            case IVDataFormat.eEventMoveType.SettingId:
                SettingMgr.SMoveSetting(content);
                break;
        }
    }

    public void LoginRefresh()
    {
        
    }

    public void LogoutAuto()
    {
        
    }

    void InitFirebase()
    {
        // The continuation runs on the main thread, where Unity calls such as Invoke are allowed.
        // The next step waits one second.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(
            task =>
            {
                // task.Result holds the dependency status. Any value other than Available leads to
                // a popup whose button quits the game.
                var dependencyStatus = task.Result;
                if(dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    var app = Firebase.FirebaseApp.DefaultInstance;
                    Invoke("OnInitFirebaseSucc", 1f);
                }
                else
                {
                    Debug.LogError(string.Format("Could not resolve all Firebase dependencies: {0}",
                    dependencyStatus));
                    Invoke("OnInitFirebaseFail", 1f);
                }
            });
    }

    /// <summary>
    /// The popup's action quits the app. If the game is not in play and no main screen exists, the
    /// popup helper shows nothing.
    /// </summary>
    public void OnInitFirebaseFail()
    {
        OpenPopup1Button(LocalizationText.GetText("exc_vergoogleplay"), GameFinishOnly);
    }

    public void OnInitFirebaseSucc()
    {
        CheckLoginUser();
    }

    /// <summary>
    /// Reads the provider type that AuthResult stored under "login", where 0 means none. A missing
    /// flag, auth instance or user resets the key to 0. Otherwise it forces a token refresh, and on
    /// success it stores the ID and token and marks the state Login. Every branch ends with login
    /// UI mode 0.
    /// </summary>
    static void CheckLoginUser()
    {
        int ilogin = ES3.Load<int>("login", 0);
        auth = FirebaseAuth.DefaultInstance;
        if (ilogin <= 0 || auth == null || auth.CurrentUser == null)
        {
            ES3.Save<int>("login", 0);
            MainMgr.SSetLoginUi(0);
        }
        else
        {
            FirebaseUser user = auth.CurrentUser;
            if (user == null || string.IsNullOrEmpty(user.UserId))
            {
                ES3.Save<int>("login", 0);
                MainMgr.SSetLoginUi(0);
            }
            else
            {
                user.TokenAsync(true).ContinueWithOnMainThread(tasktoken =>
                {
                    // IsCompleted is also true for canceled and faulted tasks, so those states are
                    // excluded here and handled below.
                    if (tasktoken.IsCompleted && !tasktoken.IsCanceled && !tasktoken.IsFaulted)
                    {
                        if (string.IsNullOrEmpty(user.UserId))
                        {
                            Debug.Log("UserId is empty.");
                            ES3.Save<int>("login", 0);
                            MainMgr.SSetLoginUi(0);
                        }
                        else
                        {
                            UserID = user.UserId;
                            UserToken = tasktoken.Result;
                            UserState = eUserState.Login;
                            MainMgr.SSetLoginUi(0);
                            FormatString.PrintLog("CheckLoginUser");
                        }
                    }
                    else if (tasktoken.IsCanceled)
                    {
                        Debug.Log("TokenAsync was canceled.");
                        ES3.Save<int>("login", 0);
                        MainMgr.SSetLoginUi(0);
                    }
                    else if (tasktoken.IsFaulted)
                    {
                        Debug.Log("TokenAsync encountered an error: " + tasktoken.Exception);
                        // Only the faulted path shows a popup, with the exception message;
                        // cancellation just resets the stored login.
                        OpenPopup1Button(tasktoken.Exception.Message);
                        ES3.Save<int>("login", 0);
                        MainMgr.SSetLoginUi(0);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Only success returns early, and every other result ends in SLoginFail.
    /// </summary>
    public static void AuthResult(eLoginType logintype, eLoginType loginres, string strresult, string strid)
    {
        Debug.Log("SingleMgr - AuthResult " + logintype.ToString() + " / " + loginres.ToString());
        switch (loginres)
        {
            case eLoginType.LOGIN_SUCC:
                UserID = strid;
                UserToken = strresult;
                UserState = eUserState.Login;
                // Stores the provider, for example AUTH_GUEST as 1. CheckLoginUser treats any
                // stored value above 0 as a signed-in user on the next launch.
                ES3.Save<int>("login", (int)logintype);
                MainMgr.SPlatformLoginSucc();
                return;
            case eLoginType.LOGIN_CANCEL:
                OpenPopup1Button(LocalizationText.GetText("error_login_cancel"));
                Debug.LogWarning("LOGIN_CANCEL");
                break;
            case eLoginType.LOGIN_CANCEL_A:
                OpenPopup1Button(LocalizationText.GetText("error_login_cancel_a"));
                Debug.LogWarning("LOGIN_CANCEL_A");
                break;
            // A user cancel shows no popup but still reaches SLoginFail.
            case eLoginType.LOGIN_CANCEL_USER:
                Debug.LogWarning("LOGIN_CANCEL_USER");
                break;
            case eLoginType.LOGIN_FAIL_PRE:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail_pre"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_PRE: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_A:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail_a"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_A: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_fail"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_TOKEN_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_token_null"));
                Debug.LogWarning("LOGIN_FAIL_TOKEN_NULL");
                break;
            case eLoginType.LOGIN_FAIL_TOKEN_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_token_error"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_TOKEN_ERROR: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_TASK_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_task_null"));
                Debug.LogWarning("LOGIN_FAIL_TASK_NULL");
                break;
            case eLoginType.LOGIN_FAIL_TASK_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_task_error"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_TASK_ERROR: {0} ::: {1}", strresult, strid));
                break;
            case eLoginType.LOGIN_FAIL_SIGNIN_NULL:
                OpenPopup1Button(LocalizationText.GetText("error_login_signin_null"));
                Debug.LogWarning("LOGIN_FAIL_SIGNIN_NULL");
                break;
            case eLoginType.LOGIN_FAIL_SIGNIN_ERROR:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_signin_error"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_SIGNIN_ERROR: {0} ::: {1}", strresult, strid));
                break;
            default:
                OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_login_default"), strresult));
                Debug.Log(string.Format("LOGIN_FAIL_DEFAULT: {0} ::: {1}", strresult, strid));
                break;
        }
        MainMgr.SLoginFail();
    }

    /// <summary>
    /// Runs two steps: anonymous sign-in, then a forced token request. Sign-in cancel or fault maps
    /// to LOGIN_CANCEL_A or LOGIN_FAIL_A, and token cancel or fault maps to LOGIN_CANCEL or
    /// LOGIN_FAIL. Every outcome is reported as AUTH_GUEST. On a fault the message goes in
    /// strresult and the full exception text in strid, which AuthResult logs.
    /// </summary>
    public static void AuthAnonymous()
    {
        auth = FirebaseAuth.DefaultInstance;
        Debug.Log("AuthAnonymous - SignInAnonymouslyAsync");
        auth.SignInAnonymouslyAsync().ContinueWithOnMainThread(task =>
        {
            Debug.Log("AuthAnonymous - CheckTask");
            if (task != null && task.IsCompleted && !task.IsCanceled && !task.IsFaulted && task.Result != null)
            {
                Debug.Log("AuthAnonymous - RequestToken");
                FirebaseUser user = task.Result;
                user.TokenAsync(true).ContinueWithOnMainThread(tasktoken =>
                {
                    Debug.Log("AuthAnonymous - CheckToken");
                    if (tasktoken != null && tasktoken.IsCompleted && !tasktoken.IsCanceled && !tasktoken.IsFaulted && tasktoken.Result != null)
                    {
                        Debug.Log("AuthAnonymous - Complete");
                        AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_SUCC, tasktoken.Result, user.UserId);
                    }
                    else
                    {
                        Debug.Log("AuthAnonymous - TokenError");
                        if (tasktoken == null)
                        {
                            AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_FAIL_TOKEN_NULL, null, null);
                        }
                        else if (tasktoken.IsCanceled)
                        {
                            AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_CANCEL, null, null);
                        }
                        else if (tasktoken.IsFaulted)
                        {
                            AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_FAIL, tasktoken.Exception.Message, tasktoken.Exception.ToString());
                        }
                        else
                        {
                            AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_FAIL_TOKEN_ERROR, tasktoken.Exception.Message, tasktoken.Exception.ToString());
                        }
                    }
                });
            }
            else
            {
                Debug.Log("AuthAnonymous - TaskError");
                if (task == null)
                {
                    AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_FAIL_TASK_NULL, null, null);
                }
                else if (task.IsCanceled)
                {
                    AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_CANCEL_A, null, null);
                }
                else if (task.IsFaulted)
                {
                    AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_FAIL_A, task.Exception.Message, task.Exception.ToString());
                }
                else
                {
                    AuthResult(eLoginType.AUTH_GUEST, eLoginType.LOGIN_FAIL_TASK_ERROR, task.Exception.Message, task.Exception.ToString());
                }
            }
        });
    }

    public void AddLocalPush()
    {

    }

    public void RemoveLocalPush()
    {

    }

    /// <summary>
    /// Like the helpers below, it sends to the in-game UI while playing and otherwise to the main
    /// screen if one exists; with neither, the message is dropped. This variant passes an extra -1
    /// to the main screen.
    /// </summary>
    public static void OpenPopupCheckNet(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopupCheckNet(strmsg, actionyes, strtitle, stryes, bclose, ftime, -1);
        }
    }

    public static void OpenPopup1Button(string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopup1Button(strmsg, actionyes, strtitle, stryes, bclose, ftime);
        }
    }

    public static void OpenPopup2Button(string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenPopup2Button(strmsg, actionyes, actionno, strtitle, stryes, strno);
        }
    }

    /// <summary>
    /// The main-screen toast takes no type, so itype only matters during play.
    /// </summary>
    public static void OpenToast(string strmsg, float ftime = 2f, int itype = 1)
    {
        if (B_PLAY)
        {
            GameUIMgr.SOpenToast(strmsg, ftime, itype);
        }
        else if (MainMgr.IsMain())
        {
            MainMgr.SOpenToast(strmsg, ftime);
        }
    }

    /// <summary>
    /// Holds the cover camera, pauses battle and records the play date as one day before
    /// TimeUtils.Now. It then quits without calling DataHandler.SaveData.
    /// </summary>
    public static void GameFinishDate()
    {
        CoverCamera.Hold();
        CreatureBase.SetBattlePause(true);
        DataHandler.PlayData.SaveDate(TimeUtils.Now().AddDays(-1));
        Application.Quit();
    }

    public static void GameFinishOnly()
    {
        CoverCamera.Hold();
        Application.Quit();
    }

    /// <summary>
    /// The shutdown runs only during play. Otherwise the cover camera is held and the app stays
    /// open.
    /// </summary>
    public static void GameFinish()
    {
        CoverCamera.Hold();
        if (B_PLAY)
        {
            instance.StartCoroutine("GameFinishProcess");
        }
    }

    /// <summary>
    /// Waits three frames before and after the local save, then quits.
    /// </summary>
    IEnumerator GameFinishProcess()
    {
        if (B_PLAY)
        {
            NotifyMgr.SSendEndNoti();
        }
        yield return null;
        yield return null;
        yield return null;
        DataHandler.SaveData();
        yield return null;
        yield return null;
        yield return null;
        Application.Quit();
    }

    public static void GameFinishSvSave()
    {
        CoverCamera.Hold();
        if (B_PLAY)
        {
            instance.StartCoroutine("GameFinishSvSaveProcess");
        }
    }
    bool bWaitFinish = false;
    /// <summary>
    /// Shows a long toast, saves locally, then starts a server save and checks every 0.5 seconds.
    /// The loop ends when either save callback clears bWaitFinish, including the callback of a save
    /// already in flight when this started.
    /// </summary>
    IEnumerator GameFinishSvSaveProcess()
    {
        GameUIMgr.SOpenToast(LocalizationText.GetText("msg_exitsave"), 99f, 1);
        if(B_PLAY)
        {
            NotifyMgr.SSendEndNoti();
        }
        yield return null;
        yield return null;
        yield return null;
        DataHandler.SaveData();
        yield return null;
        yield return null;
        yield return null;
        bWaitFinish = true;
        Instance.SaveDataToServer();
        while (bWaitFinish)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
        }
        Application.Quit();
    }

    /// <summary>
    /// The store address comes from the localized text under "update_google".
    /// </summary>
    public static void GameUpdate()
    {
        CoverCamera.Hold();
        Application.OpenURL(LocalizationText.GetText("update_google"));
    }

    /// <summary>
    /// Restarts the idle count used for auto sleep. It reads the cached instance field directly, so
    /// an instance must already be cached.
    /// </summary>
    public static void ResetCount()
    {
        instance.iTouchCount = 0;
    }
}

using System;
using UnityEngine;
using Unity.Notifications.Android;

public class NotifyMgr : MonoBehaviour
{
    protected static bool bEndNoti = false;
    protected static bool bInitChannel = false;
    protected const string ChannelId = "jf_google";
    protected const string ChannelName = "Jelly";
    protected const string ChannelDesc = "Jelly News";
 
    static bool notifiOn = true;
    static bool midNightNotifiOn = true;
    static DateTime nightStartTime = DateTime.Today.AddHours(15d);
    static DateTime korNightStartTime = nightStartTime.AddHours(9d);
    static DateTime morningEndTime = DateTime.Today.AddHours(18d);
    static DateTime korMorningEndTime = morningEndTime.AddHours(9d);

    private string CHANNEL_ID = "myChannel";
    private int apiLevel;
    public static void SetNotifiON(bool bvalue)
    {
        notifiOn = bvalue;
    }
    public static void SetnightNotifiON(bool bvalue)
    {
        midNightNotifiOn = bvalue;
    }
    public static void SSendEndNoti()
    {
        if (bEndNoti) return; //중복방지

        SSendLocalNotification(notifiOn, midNightNotifiOn, true, TimeUtils.NextDayUtc());
        bEndNoti = true;
    }

    public static void SCancelAllNotification()
    {
        bEndNoti = false;

        AndroidNotificationCenter.CancelAllNotifications();
    }

    public static void SSendLocalNotification(bool isNotifyOn,bool isNightNotifyOn,  bool bcancelall, DateTime datetimeutc, string strtitle = null, string strmsg = null)
    {
        if (!isNotifyOn)  //알림설정 괸련
            return;

        if (datetimeutc.AddHours(9d).TimeOfDay >= korNightStartTime.TimeOfDay && datetimeutc.AddHours(9d).TimeOfDay <= korMorningEndTime.TimeOfDay)  // 야간 알림설정 관련
        { 
            if (!isNightNotifyOn)
                return;
        }

        if (bcancelall) SCancelAllNotification();

        if (string.IsNullOrEmpty(strtitle)) strtitle = LocalizationText.GetText("msg_localpushtitle001");
        if (string.IsNullOrEmpty(strmsg)) strmsg = LocalizationText.GetText("msg_localpushbody001");

        if (!bInitChannel)
        {
            bInitChannel = true;

            var channel = new AndroidNotificationChannel(ChannelId, ChannelName, ChannelDesc, Importance.Default);
            AndroidNotificationCenter.RegisterNotificationChannel(channel);
        }

        var notification = new AndroidNotification()
        {
            Title = strtitle,
            Text = strmsg,
            FireTime = datetimeutc.ToLocalTime(),
            SmallIcon = "icon_0",
            LargeIcon = "icon_1"
        };
        AndroidNotificationCenter.SendNotification(notification, ChannelId);
    }

    #region //FIREBASE
    void Start()
    {
        InitializeAndroidLocalPush();
        InitializeFCM();
    }

    public void InitializeAndroidLocalPush()
    {
        string androidInfo = SystemInfo.operatingSystem;
        Debug.Log("androidInfo: " + androidInfo);
        apiLevel = int.Parse(androidInfo.Substring(androidInfo.IndexOf("-") + 1, 2));
        Debug.Log("apiLevel: " + apiLevel);

#if UNITY_ANDROID
        if (apiLevel >= 33 && !UnityEngine.Android.Permission.HasUserAuthorizedPermission("android.permission.POST_NOTIFICATIONS"))
        {
            UnityEngine.Android.Permission.RequestUserPermission("android.permission.POST_NOTIFICATIONS");
        }
#endif

        // 버전 오레오 이상일 경우 채널Id 생성해야함. [Android 8.0 (Oreo) Behavior changes]
        if (apiLevel >= 26)
        {

            var channel = new AndroidNotificationChannel()
            {
                Id = CHANNEL_ID,
                Name = "test",
                Importance = Importance.High,
                Description = "for test"
            };
            AndroidNotificationCenter.RegisterNotificationChannel(channel);
        }

    }

    public void InitializeFCM()
    {
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                Debug.Log("Google Play version OK");
                Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
                Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
            }
            else
            {
                Debug.LogError(System.String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }

    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        Debug.Log("OnTokenReceived: " + token.Token);
    }

    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        string messageType = "";
        string title = "";
        string body = "";

        if (e.Message.Notification != null)
        {
            messageType = "notification";
            title = e.Message.Notification.Title;
            body = e.Message.Notification.Body;
        }
        else if (e.Message.Data.Count > 0)
        {
            messageType = "data";
            title = e.Message.Data["title"];
            body = e.Message.Data["body"];
        }

        Debug.Log("message type: " + messageType + ", title: " + title + ", body: " + body);

        AndroidNotification notification = new AndroidNotification();
        notification.SmallIcon = "icon_0";
        notification.Title = title;
        notification.Text = body;
        notification.FireTime = System.DateTime.Now;
        notification.SmallIcon = "icon_0";

        // MEMO: 버전 오레오 이상일 경우 채널Id를 등록한 채널Id로 해야함.(FCM Android 콘솔도 동일하게)
        if (apiLevel >= 26)
        {
            AndroidNotificationCenter.SendNotification(notification, CHANNEL_ID);
        }
        else
        {
            Debug.LogError("Android 8.0 이상의 디바이스에서만 푸시 알림이 정상적으로 표시됩니다.");
        }
    }
    #endregion
}

/*
 * Sends GET and POST requests to the game server through UnityWebRequest coroutines that run on
 * one persistent MonoBehaviour, and downloads, stores and caches event images. Each public Request
 * method returns at once after StopConnection, optionally holds the cover, and starts a coroutine.
 * That coroutine waits for network reachability (and for a login refresh when blogin is set),
 * retries up to iretry extra times, and routes server error bodies through CheckError, which shows
 * popups and may stop all traffic. Requests flagged bdatasave are serialized through the static
 * DataSavingCount. For event images, a downloaded list maps names to hash versions, SetEventImage
 * compares them with PlayerPrefs to decide whether to download again, and decoded Sprites are kept
 * in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

using Debug = UnityEngine.Debug;
using File = System.IO.File;
using Object = System.Object;

/// <summary>
/// Most state is static, so it is shared by every instance and outlives RemoveInstance. StopConnect
/// is per instance, and StopAllCoroutines reaches only coroutines started on this component.
/// </summary>
public class SvConnectManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance and IsNull. A null here only means no component has been looked
    /// up yet.
    /// </summary>
    private static SvConnectManager instance;
    public static SvConnectManager Instance
    {
        get
        {
            if (instance == null)
            {
                // A SvConnectManager already in the scene is adopted before a new one is created.
                instance = FindObjectOfType(typeof(SvConnectManager)) as SvConnectManager;
            }

            if (instance == null)
            {
                // The new object is marked DontDestroyOnLoad, so requests still in flight keep
                // running across scene loads.
                GameObject go = new GameObject("SvConnectManager");
                instance = go.AddComponent<SvConnectManager>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    /// <summary>
    /// Looks up an existing component like Instance does but never creates one, so callers can test
    /// for it without side effects. A component that is found is also cached in instance.
    /// </summary>
    public static bool IsNull()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(SvConnectManager)) as SvConnectManager;
        }
        return instance == null;
    }

    /// <summary>
    /// Only clears the static reference. The GameObject and its running coroutines remain, and the
    /// next Instance or IsNull call finds the same object again through FindObjectOfType if it
    /// still exists.
    /// </summary>
    public static void RemoveInstance()
    {
        if (instance == null)
            return;
        instance = null;
    }

    /// <summary>
    /// Sent as the Device-ID header on every request from this class. It is assigned from outside
    /// this class and cleared by ResetAll.
    /// </summary>
    public static string DeviceID = null;
    /// <summary>
    /// Cached user-agent text built lazily by GetUserAgent and cleared by ResetAll, so the next
    /// request rebuilds it.
    /// </summary>
    private static String UserAgent = null;
    /// <summary>
    /// Gate for requests with bdatasave. A coroutine waits until the count is 0 and then increments
    /// it without yielding in between. Coroutines resume one at a time on the main thread, so at
    /// most one data-save request is past the gate at any moment, and the decrement at its end lets
    /// the next one through.
    /// </summary>
    public static int DataSavingCount { get; private set; } = 0;

    public const string HEADER_ConType = "Content-Type";
    public const string HEADER_ConTypeValue = "application/json";
    public const string HEADER_OSType = "OS-Type";
    public const string HEADER_GameVer = "Game-Version";
    public const string HEADER_DeviceID = "Device-ID";
    public const string HEADER_AccessToken = "Access-Token";
    public const string HEADER_Server = "server";
    public const string HEADER_UserAgent = "User-Agent";
    public const string HEADER_PushToken = "Push-Token";
    public const string HEADER_Language = "Language";
    public const string HEADER_DeviceToken = "Device-Token";

    public const string HValue_OSType = "Google";
    /// <summary>
    /// Set by StopConnection and cleared only by ResetAll. While it is true, every Request method
    /// and RequestEventImage returns without doing anything.
    /// </summary>
    private bool StopConnect = false;

    public const int HR_ERROR_HANDLE_DISK_FULL = -2147024857;
    public const int HR_ERROR_DISK_FULL = -2147024784;

    /// <summary>
    /// Directory under Application.persistentDataPath that RequestEventImageList creates and
    /// SetEventImage writes into.
    /// </summary>
    public const string DIR_Events = "/Events";
    public const string PATH_Events = "/Events/{0}";
    /// <summary>
    /// PlayerPrefs key pattern under which SvEventImage stores the hash version of the image file
    /// it last wrote for a given path.
    /// </summary>
    public const string PREFS_Events = "evimg_{0}";

    /// <summary>
    /// One-shot flag for Init, cleared again by ResetAll.
    /// </summary>
    private static bool B_INIT = false;
    /// <summary>
    /// True while the image list download is running. SvEventImageList leaves it true on its fatal
    /// exits, which keeps RequestEventImageList from running again unless bforce is set.
    /// </summary>
    private static bool UpdateImgList = false;
    /// <summary>
    /// Image list entries keyed by Name. SvEventImageList fills it, and SetEventImage and
    /// SvEventImage read HashVersion from it to decide whether a download is needed.
    /// </summary>
    private static Dictionary<string, IVServerFormat.ABInfo> dicEventImageList = new Dictionary<string, IVServerFormat.ABInfo>();
    /// <summary>
    /// Decoded sprites keyed by image path. A cache hit answers the callback without touching disk
    /// unless a refresh is requested.
    /// </summary>
    private static Dictionary<string, Sprite> dicEventImage = new Dictionary<string, Sprite>();

    /// <summary>
    /// Built once as device model and OS text joined by " / ", then reused for the User-Agent
    /// header of every request.
    /// </summary>
    public static string GetUserAgent()
    {
        if (String.IsNullOrEmpty(UserAgent))
        {
            UserAgent = String.Format("{0} / {1}", SystemInfo.deviceModel, SystemInfo.operatingSystem);
        }
        return UserAgent;
    }

    public static string GetGameVersion()
    {
        return Application.version;
    }

    /// <summary>
    /// Sets only the static flag. Repeated calls are ignored until ResetAll clears it.
    /// </summary>
    public void Init()
    {
        if (B_INIT)
            return;
        B_INIT = true;
    }

    /// <summary>
    /// Clears the identity and stop state so requests can be sent again. DataSavingCount and the
    /// two image dictionaries are not touched.
    /// </summary>
    public void ResetAll()
    {
        DeviceID = null;
        UserAgent = null;
        StopConnect = false;
        B_INIT = false;
    }

    /// <summary>
    /// When the device is offline it pauses the game by setting timeScale to 0 and opens a popup
    /// whose callback is this same method. Each confirm re-checks the network, and the popup
    /// reopens until a connection exists.
    /// </summary>
    public static void CheckNetwork()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (Time.timeScale > 0)
            {
                Time.timeScale = 0;
            }

            Debug.LogWarning("INTERNET NOT AVAIL AT CHECK_NETWORK");
            SingleMgr.OpenPopupCheckNet(LocalizationText.GetText("msg_checknetwork"), CheckNetwork);
        }
        else
        {
            // Any timeScale below 1 is set back to 1 once the network is reachable, not only the 0
            // set above.
            if (Time.timeScale < 1)
            {
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// Halts every coroutine running on this component, including request and image coroutines.
    /// Those coroutines never reach their own cover release or callbacks, and CoverCamera.Reset is
    /// called here after stopping them. Later Request calls return early because StopConnect stays
    /// true.
    /// </summary>
    public void StopConnection()
    {
        StopConnect = true;
        StopAllCoroutines();
        AdsMgr.SForceStopCoroutines();
        IapMgr.SForceStopCoroutines();
        CoverCamera.Reset();
    }

    public bool IsStopGame()
    {
        return StopConnect;
    }

    /// <summary>
    /// Shows a popup for a server error and returns how the caller should proceed. 0 means
    /// errorcode is NONE, 1 means a recoverable error whose popup has been shown, -1 means a fatal
    /// error after StopConnection was called, and 2 means nothing matched. The callers shown here
    /// only test for a negative result.
    /// </summary>
    private int CheckError(int status, IVServerFormat.eErrorCode errorcode, int rescode)
    {
        // With an internal-error status, only the four codes listed are handled by errorcode. Any
        // other code falls through to the HTTP response code switch below.
        if (status == 500)
        {
            switch (errorcode)
            {
                case IVServerFormat.eErrorCode.NONE: // 정상
                    return (int)IVServerFormat.eErrorCode.NONE;
                case IVServerFormat.eErrorCode.UNABLE_REWARD:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("msg_unablerew"));
                    return 1;
                case IVServerFormat.eErrorCode.COUPON_INVALID:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("setting_couponfail"));
                    return 1;
                case IVServerFormat.eErrorCode.DB_ROLLBACK:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_db"));
                    return 1;
                case IVServerFormat.eErrorCode.DEFAULT_INTERNAL_ERROR:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_sv"));
                    return 1;
            }
        }
        else
        {
            // For every other status, the larger set of codes is matched. Cases that pass
            // GameFinishOnly or GameUpdate to the popup are the fatal ones that also stop all
            // traffic.
            switch (errorcode)
            {
                case IVServerFormat.eErrorCode.NONE: // 정상
                    return (int)IVServerFormat.eErrorCode.NONE;
                case IVServerFormat.eErrorCode.BAD_REQUEST_VALIDATION: // 입력 형식 오류
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_request"));
                    return 1;
                case IVServerFormat.eErrorCode.NOT_ENOUGH_CURRENCY:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("msg_nogood"));
                    return 1;
                case IVServerFormat.eErrorCode.NOT_MATCHED_USERDATA:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_data"));
                    return 1;
                case IVServerFormat.eErrorCode.NOT_MATCHED_QUEST:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_quest"));
                    return 1;
                case IVServerFormat.eErrorCode.NOT_MATCHED_STAGE:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_stage"));
                    return 1;
                case IVServerFormat.eErrorCode.DUPLICATED_NAME:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_usedname"));
                    return 1;
                case IVServerFormat.eErrorCode.NOT_MATCHED_SPEC:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_spec"));
                    return 1;
                case IVServerFormat.eErrorCode.NOT_ENOUGH_DG_JOIN:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("msg_noticket"));
                    return 1;
                case IVServerFormat.eErrorCode.UNAUTHORIZED_ACCESS_TOKEN: // 로그인 변경 으로 다른계정 접속
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_user"), SingleMgr.GameFinishOnly);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_OS: // 당해 OS에 대한 서비스 정지
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_os"), SingleMgr.GameFinishOnly);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_GAME_VERSION_FORMAT:
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_ver"),
                        SingleMgr.GameUpdate, LocalizationText.GetText("all_update"), LocalizationText.GetText("all_update"), false);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_GAME_VERSION: // 당해 버전에 대한 서비스 정지
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_gamever"),
                        SingleMgr.GameUpdate, LocalizationText.GetText("all_update"), LocalizationText.GetText("all_update"), false);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_GAME_MAINTENANCE: // 서버 점검
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("msg_inspect"), SingleMgr.GameFinishOnly);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_BAN_USER: // 유저 밴
                    // A banned user gets two buttons, logout or quit, and network traffic is
                    // stopped whichever one is chosen.
                    SingleMgr.OpenPopup2Button(LocalizationText.GetText("error_block"), SingleMgr.Instance.LogoutAuto, SingleMgr.GameFinishOnly,
                        LocalizationText.GetText("all_logout"), LocalizationText.GetText("all_logout"), LocalizationText.GetText("all_quitdo"));
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_ACCESS_TOKEN: // 엑세스 토큰 에러
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_usertoken"), SingleMgr.GameFinishOnly);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.MULTI_CONNECTION: // 여러대의 단말기에서 접속 시도 시 로그아웃 처리 (다른 단말기로 재설치 해도 로그자웃...)
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_multiconnect"), SingleMgr.GameFinishOnly);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.FORBIDDEN_NOT_ALLOWED: // 입장 금지 상태 
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_notallowed"), SingleMgr.GameFinishOnly);
                    StopConnection();
                    return -1; // error
                case IVServerFormat.eErrorCode.NOT_MATCHED_DG_DIFF: // 잘못된 선택
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_dgdiff"));
                    return 1; // error
                case IVServerFormat.eErrorCode.EMPTY_DATA: // 종료된 이벤트 혹은 없는 데이타
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_nodata"));
                    return 1; // error
            }
        }

        // Reached only when errorcode matched no case in its branch. The HTTP response code then
        // chooses the popup. 401 and 403 are fatal, and the others are recoverable.
        switch (rescode)
        {
            case 403:
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_authority"), SingleMgr.GameFinishOnly);
                StopConnection();
                return -1; // error
            case 401:
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_token"), SingleMgr.GameFinishOnly);
                StopConnection();
                return -1; // error
            case 400:
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_requestformat"));
                return 1; // error
            case 404:
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_nofile"));
                return 1; // error
            case 500:
                int code = (int)errorcode;

                // Example: a body with status 500 and code 301 whose code is not among the four
                // cases above reaches this line when the response code is 500, and shows the
                // nickname popup instead of the generic one. Any other status or code shows both
                // numbers in the error_aws text.
                if (status == 500 && code == 301)
                {
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("no_samenick_allow"));
                }
                else
                {
                    SingleMgr.OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_aws"), new object[] { status.ToString(), code.ToString() }));
                }
                return 1; // error
            case 503:
                SingleMgr.OpenPopup1Button(FormatString.StringFormat(LocalizationText.GetText("error_api"), new object[] { status.ToString(), ((int)errorcode).ToString() }));
                return 1; // error
        }

        // Unknown codes show no popup and are not treated as fatal.
        return 2;
    }

    /// <summary>
    /// Plain GET without login headers and without JSON decoding. The trimmed body text goes to
    /// actionsucc, and a failure goes to actionfail.
    /// </summary>
    public void RequestSvString(bool bcover, int iretry, string strurl, Action<string> actionsucc, Action<IVServerFormat.SvError> actionfail)
    {
        if (StopConnect)
        {
            return;
        }

        Debug.Log("RequestSvString : " + strurl);

        // Holding the cover here, before the coroutine starts, covers the screen at once. The
        // coroutine releases it at its end.
        if (bcover)
        {
            CoverCamera.Hold();
        }

        StartCoroutine(SvString(bcover, iretry, strurl, actionsucc, actionfail));
    }

    IEnumerator SvString(bool bcover, int iretry, string strurl, Action<string> actionsucc, Action<IVServerFormat.SvError> actionfail)
    {
        // Waits one frame, so the request never starts inside the caller's own frame.
        yield return null;

        IVServerFormat.SvError error = null;
        string strresult = null;

        // CheckNetwork may pause the game and open the offline popup. The loop below then polls
        // every 0.2 s until the device is reachable again.
        CheckNetwork();

        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        // Runs iretry + 1 attempts in total. For example, iretry 0 sends once and iretry 2 sends
        // up to three times.
        for (int i = 0; i <= iretry; ++i)
        {
            if (i > 0)
            {
                // Real-time waits keep running while timeScale is 0, which CheckNetwork sets when
                // the device is offline.
                yield return new WaitForSecondsRealtime(5);
            }

            UnityWebRequest request = UnityWebRequest.Get(strurl);
            request.SetRequestHeader(HEADER_ConType, HEADER_ConTypeValue);
            request.SetRequestHeader(HEADER_UserAgent, GetUserAgent());
            request.SetRequestHeader(HEADER_OSType, HValue_OSType);
            request.SetRequestHeader(HEADER_GameVer, "1");
            request.SetRequestHeader(HEADER_DeviceID, DeviceID);

            yield return request.SendWebRequest();

            // A missing response or a transport failure counts as a network failure. HTTP error
            // statuses still carry a body and are handled in the else branch.
            if (!request.isDone || request.result == UnityWebRequest.Result.ConnectionError || request.downloadHandler.data == null)
            {
                Debug.LogWarning("Error: RecvDataFromServer : " + request.error);
                Debug.LogWarning(request.downloadHandler.text);

                request.Dispose();

                if (i < iretry)
                {
                    // Together with the wait at the top of the loop, a failed attempt is followed
                    // by 10 real seconds before the next send. For example, iretry 2 can take
                    // about 20 s of waiting before the final failure.
                    yield return new WaitForSecondsRealtime(5);
                    continue;
                }
                else
                {
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_unstablenetwork"));
                    // Network failure is reported with the INVALID_USER code, so callers cannot
                    // tell it apart from a missing login by the code alone.
                    error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.INVALID_USER); // 네트워크 장애
                    break;
                }
            }
            else
            {
                strresult = request.downloadHandler.text.Trim();
                // An HTTP error status ends the loop without a retry. The body is kept in
                // strresult for logging, but this method does not call CheckError, so no
                // server-specific popup is shown.
                if (request.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogWarning("Sv error from " + strurl);
                    error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.UNKNOWN);
                    error.message = "Unkonwn Error.";
                }
                request.Dispose();
                break;
            }
        }

        // Only an error with a nonzero code counts as a failure. A null error or one with code 0
        // leads to the success callback.
        if (error != null && (int)error.code != 0)
        {
            if (string.IsNullOrEmpty(strresult))
            {
                Debug.LogWarning("empty result");
            }
            else if (strresult.Length < 512)
            {
                Debug.LogWarning(strresult);
            }
            else
            {
                // Long bodies are logged in 500-character pieces. For example, 1000 characters log
                // as 500, then the loop stops because 500 is not more than 500, and the last 500
                // are logged below.
                var stringBuilder = new StringBuilder();
                stringBuilder.Append(strresult);
                while (stringBuilder.Length > 500)
                {
                    Debug.LogWarning(stringBuilder.ToString(0, 500));
                    stringBuilder.Remove(0, 500);
                }
                Debug.LogWarning(stringBuilder);
            }

            actionfail(error);
        }
        else
        {
            actionsucc(strresult);
        }

        if (bcover)
        {
            CoverCamera.Release();
        }
    }

    /// <summary>
    /// GET whose JSON body is decoded into an instance of type. bdatasave serializes it with other
    /// data-save requests. blogin adds the access token, server index and language headers, and
    /// makes the request wait for a valid login.
    /// </summary>
    public void RequestSvGet(bool bcover, int iretry, string strurl, Type type, Action<Object> actionsucc, Action<IVServerFormat.SvError> actionfail, bool bdatasave, bool blogin = true, int iserver = -1)
    {
        if (StopConnect)
        {
            return;
        }

        Debug.Log("RequestSvGet : " + strurl);

        if (bcover)
        {
            CoverCamera.Hold();
        }

        // A negative iserver means the current server from the play data is used. When blogin is
        // false the value is not sent at all.
        if (blogin && iserver < 0)
        {
            iserver = DataHandler.PlayData.server;
        }

        StartCoroutine(SvGet(bcover, iretry, strurl, type, actionsucc, actionfail, bdatasave, blogin, iserver));
    }

    IEnumerator SvGet(bool bcover, int iretry, string strurl, Type type, Action<Object> actionsucc, Action<IVServerFormat.SvError> actionfail, bool bdatasave, bool blogin, int iserver)
    {
        yield return null;

        IVServerFormat.SvError error = null;
        string strresult = null;
        // Activator.CreateInstance needs type to have an accessible parameterless constructor, or
        // the coroutine throws here before any request is sent.
        Object result = Activator.CreateInstance(type);

        // This gate is taken before the network and login waits, so a data-save request that waits
        // there still blocks other data-save requests.
        if (bdatasave)
        {
            while (DataSavingCount > 0)
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }

            DataSavingCount++;
        }

        CheckNetwork();

        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        // A login refresh that is already running is waited out before the first attempt, so the
        // token read below is the refreshed one.
        while (blogin && SingleMgr.UserState == SingleMgr.eUserState.Refreshing)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        for (int i = 0; i <= iretry; ++i)
        {
            if (i > 0)
            {
                yield return new WaitForSecondsRealtime(5);
            }

            // Each attempt checks the login again. Without a logged-in state and a token, the
            // attempt starts a refresh (unless one is running) and skips sending.
            if (blogin)
            {
                if (SingleMgr.UserState != SingleMgr.eUserState.Login || String.IsNullOrEmpty(SingleMgr.UserToken))
                {
                    if (i < iretry)
                    {
                        if (SingleMgr.UserState != SingleMgr.eUserState.Refreshing)
                        {
                            // Only one refresh is started while the state is Refreshing. Later
                            // attempts just wait 5 s, plus the 5 s at the top of the loop.
                            SingleMgr.Instance.LoginRefresh();
                        }
                        yield return new WaitForSecondsRealtime(5);
                        continue;
                    }
                    else
                    {
                        SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_user"));
                        error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.INVALID_USER); // 네트워크 장애
                        break;
                    }
                }
            }

            UnityWebRequest request = UnityWebRequest.Get(strurl);
            request.SetRequestHeader(HEADER_ConType, HEADER_ConTypeValue);
            request.SetRequestHeader(HEADER_UserAgent, GetUserAgent());
            request.SetRequestHeader(HEADER_OSType, HValue_OSType);
            request.SetRequestHeader(HEADER_GameVer, "1");
            request.SetRequestHeader(HEADER_DeviceID, DeviceID);
            // The token and server are read per attempt, so a retry after a refresh sends the new
            // token.
            if (blogin)
            {
                request.SetRequestHeader(HEADER_AccessToken, SingleMgr.UserToken);
                request.SetRequestHeader(HEADER_Server, iserver.ToString());
                request.SetRequestHeader(HEADER_Language, LocalizationText.GetLanguage());
            }

            yield return request.SendWebRequest();

            if (!request.isDone || request.result == UnityWebRequest.Result.ConnectionError || request.downloadHandler.data == null)
            {
                Debug.LogWarning("Error: RecvDataFromServer : " + request.error);
                Debug.LogWarning(request.downloadHandler.text);

                request.Dispose();

                if (i < iretry)
                {
                    yield return new WaitForSecondsRealtime(5);
                    continue;
                }
                else
                {
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_unstablenetwork"));
                    error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.INVALID_USER); // 네트워크 장애
                    break;
                }
            }
            else
            {
                strresult = request.downloadHandler.text.Trim();

                // A protocol error is an HTTP error status that still carries a body. That body is
                // read as the server's error object.
                bool bError = request.result == UnityWebRequest.Result.ProtocolError;
                if (bError)
                {
                    Debug.LogWarning("Sv error from " + strurl);
                    try
                    {
                        // A body that is not valid JSON for SvError is ignored here. The generic
                        // UNKNOWN error below is used in its place.
                        error = JsonUtility.FromJson<IVServerFormat.SvError>(strresult);
                    }
                    catch { }

                    if (error == null)
                    {
                        error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.UNKNOWN);
                        error.message = "Unkonwn Error.";
                    }

                    // A negative result ends the coroutine right here. actionfail is not called,
                    // the cover is not released, and DataSavingCount is not decremented, which
                    // leaves later data-save calls waiting.
                    if (CheckError(error.status, error.code, (int)request.responseCode) < 0)
                    {
                        request.Dispose();
                        yield break;
                    }
                }

                request.Dispose();

                // A protocol error ends the loop here, so the decoding below is skipped. The error
                // then goes to actionfail.
                if (bError)
                {
                    break;
                }
            }

            // Reached only for a successful status. The body is decoded by AsteriskCode into type.
            try
            {
                result = AsteriskCode.DecodeJson(strresult, type);
            }
            catch (Exception e)
            {
                Debug.LogWarning("ERROR JSON PARSE: " + e.StackTrace);
                // A decode failure with attempts left goes to the next loop pass, which waits and
                // sends the whole request again.
                if (i < iretry)
                    continue;
                Debug.LogWarning(strurl + " ERROR : " + strresult);
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_json"));
                error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.PARSE_ERROR);
                break;
            }

            // A null decode result also sends the request again while attempts remain. Only the
            // last attempt reports DATA_ERROR.
            if (result != null)
                break;
            else if (i >= iretry)
            {
                Debug.LogWarning(strurl + " ERROR : " + strresult);
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_emptydata"));
                error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.DATA_ERROR);
                break;
            }
        }
        if (error != null && (int)error.code != 0)
        {
            if (string.IsNullOrEmpty(strresult))
            {
                Debug.LogWarning(strurl + " ERROR : empty result");
            }
            else if (strresult.Length < 512)
            {
                Debug.LogWarning(strurl + " ERROR : " + strresult);
            }
            else
            {
                Debug.LogWarning(strurl + " ERROR : ");
                var stringBuilder = new StringBuilder();
                stringBuilder.Append(strresult);
                while (stringBuilder.Length > 500)
                {
                    Debug.LogWarning(stringBuilder.ToString(0, 500));
                    stringBuilder.Remove(0, 500);
                }
                Debug.LogWarning(stringBuilder);
            }

            actionfail(error);
        }
        else
        {
            actionsucc(result);
        }

        // Releases the data-save gate so the next waiting data-save request can proceed.
        if (bdatasave)
            DataSavingCount--;

        if (bcover)
        {
            CoverCamera.Release();
        }
    }

    /// <summary>
    /// POST counterpart of RequestSvGet. parameter is serialized as the JSON body and handed back
    /// unchanged to both callbacks, so a shared callback can tell which request finished.
    /// </summary>
    public void RequestSvPost(bool bcover, int iretry, string strurl, Type type, Action<Object, Object> actionsucc, Action<IVServerFormat.SvError, Object> actionfail, Object parameter, bool bdatasave, bool blogin = true, int iserver = -1)
    {
        if (StopConnect)
        {
            return;
        }

        Debug.Log("RequestSvPost : " + strurl);

        if (bcover)
        {
            CoverCamera.Hold();
        }

        if (blogin && iserver < 0)
        {
            iserver = DataHandler.PlayData.server;
        }

        StartCoroutine(SvPost(bcover, iretry, strurl, type, actionsucc, actionfail, parameter, bdatasave, blogin, iserver));
    }

    IEnumerator SvPost(bool bcover, int iretry, string strurl, Type type, Action<Object, Object> actionsucc, Action<IVServerFormat.SvError, Object> actionfail, Object parameter, bool bdatasave, bool blogin, int iserver)
    {
        yield return null;

        IVServerFormat.SvError error = null;
        string strresult = null;
        // Requires a parameterless constructor, the same as in SvGet.
        Object result = Activator.CreateInstance(type);

        // The body is encoded once and the same bytes are uploaded on every retry, so retries
        // resend exactly the same data.
        byte[] jsonbyte = AsteriskCode.EncodeJson(parameter);

        if (bdatasave)
        {
            while (DataSavingCount > 0)
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }
            DataSavingCount++;
        }

        CheckNetwork();

        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        while (blogin && SingleMgr.UserState == SingleMgr.eUserState.Refreshing)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        for (int i = 0; i <= iretry; ++i)
        {
            if (i > 0)
            {
                yield return new WaitForSecondsRealtime(5);
            }

            if (blogin)
            {
                if (SingleMgr.UserState != SingleMgr.eUserState.Login || String.IsNullOrEmpty(SingleMgr.UserToken))
                {
                    if (i < iretry)
                    {
                        if (SingleMgr.UserState != SingleMgr.eUserState.Refreshing)
                        {
                            SingleMgr.Instance.LoginRefresh();
                        }
                        yield return new WaitForSecondsRealtime(5);
                        continue;
                    }
                    else
                    {
                        SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_user"));
                        error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.INVALID_USER); // 네트워크 장애
                        break;
                    }
                }
            }

            // This constructor creates a request without handlers. The upload and download
            // handlers must be set before sending, or there is no body and downloadHandler is null
            // when read below.
            UnityWebRequest request = new UnityWebRequest(strurl, "POST");
            request.uploadHandler = new UploadHandlerRaw(jsonbyte);
            request.downloadHandler = new DownloadHandlerBuffer();

            request.SetRequestHeader(HEADER_ConType, HEADER_ConTypeValue);
            request.SetRequestHeader(HEADER_UserAgent, GetUserAgent());
            request.SetRequestHeader(HEADER_OSType, HValue_OSType);
            request.SetRequestHeader(HEADER_GameVer, "1");
            request.SetRequestHeader(HEADER_DeviceID, DeviceID);
            if (blogin)
            {
                request.SetRequestHeader(HEADER_AccessToken, SingleMgr.UserToken);
                request.SetRequestHeader(HEADER_Server, iserver.ToString());
                request.SetRequestHeader(HEADER_Language, LocalizationText.GetLanguage());
            }

            yield return request.SendWebRequest();

            if (!request.isDone || request.result == UnityWebRequest.Result.ConnectionError || request.downloadHandler.data == null)
            {
                Debug.LogWarning("Error: RecvDataFromServer : " + request.error);
                Debug.LogWarning(request.downloadHandler.text);

                request.Dispose();

                if (i < iretry)
                {
                    yield return new WaitForSecondsRealtime(5);
                    continue;
                }
                else
                {
                    SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_unstablenetwork"));
                    error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.INVALID_USER); // 네트워크 장애
                    break;
                }
            }
            else
            {
                strresult = request.downloadHandler.text.Trim();

                bool bError = request.result == UnityWebRequest.Result.ProtocolError;
                if (bError)
                {
                    Debug.LogWarning("Sv error from " + strurl);

                    try
                    {
                        error = JsonUtility.FromJson<IVServerFormat.SvError>(strresult);
                    }
                    catch { }

                    if (error == null)
                    {
                        error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.UNKNOWN);
                        error.message = "Unkonwn Error.";
                    }

                    // A fatal result ends the coroutine the same way as in SvGet. Because
                    // StopConnection has already run, any later request also returns at once.
                    if (CheckError(error.status, error.code, (int)request.responseCode) < 0)
                    {
                        request.Dispose();
                        yield break;
                    }
                }

                request.Dispose();

                if (bError)
                {
                    break;
                }
            }

            try
            {
                result = AsteriskCode.DecodeJson(strresult, type);
            }
            catch (Exception e)
            {
                Debug.LogWarning("ERROR JSON PARSE: " + e.StackTrace);
                if (i < iretry)
                    continue;
                Debug.LogWarning(strurl + " ERROR : " + strresult);
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_json"));
                error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.PARSE_ERROR);
                break;
            }

            if (result != null)
                break;
            else if (i >= iretry)
            {
                Debug.LogWarning(strurl + " ERROR : " + strresult);
                SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_emptydata"));
                error = new IVServerFormat.SvError(IVServerFormat.eErrorCode.DATA_ERROR);
                break;
            }
        }

        if (error != null && (int)error.code != 0)
        {
            if (string.IsNullOrEmpty(strresult))
            {
                Debug.LogWarning(strurl + " ERROR : empty result");
            }
            else if (strresult.Length < 512)
            {
                Debug.LogWarning(strurl + " ERROR : " + strresult);
            }
            else
            {
                Debug.LogWarning(strurl + " ERROR : ");
                var stringBuilder = new StringBuilder();
                stringBuilder.Append(strresult);
                while (stringBuilder.Length > 500)
                {
                    Debug.LogWarning(stringBuilder.ToString(0, 500));
                    stringBuilder.Remove(0, 500);
                }
                Debug.LogWarning(stringBuilder);
            }

            // The original parameter goes back with the error so the caller can retry or roll back
            // that request.
            actionfail(error, parameter);
        }
        else
        {
            actionsucc(result, parameter);
        }

        if (bdatasave)
            DataSavingCount--;

        if (bcover)
        {
            CoverCamera.Release();
        }
    }


    /// <summary>
    /// Starts a download of the image list unless one is already marked as running. bforce starts
    /// another download even then. The Events directory is created first because SvEventImage
    /// writes files into it.
    /// </summary>
    public void RequestEventImageList(bool bforce)
    {
        if (StopConnect)
            return;

        if (UpdateImgList && !bforce)
            return;

        string streventroot = Application.persistentDataPath + DIR_Events;
        if (Directory.Exists(streventroot) == false)
        {
            Directory.CreateDirectory(streventroot);
        }

        StartCoroutine(SvEventImageList());
    }

    /// <summary>
    /// Looks up an image by its path in the image list. actionfinish may be called once from cache
    /// or disk and again after a newer file is downloaded. It is not called if no local copy exists
    /// and the download fails.
    /// </summary>
    public void RequestEventImage(string strpath, Action<Sprite> actionfinish)
    {
        if (StopConnect)
            return;

        if (string.IsNullOrEmpty(strpath))
            return;

        SetEventImage(strpath, actionfinish, true, false);
    }

    /// <summary>
    /// Failure handler in the shape RequestSvString expects. It only logs.
    /// </summary>
    private void ALocalizeFail(IVServerFormat.SvError error)
    {
        Debug.LogError("LocalizationText load fail.");
    }

    /// <summary>
    /// Only an empty result is acted on, and it is passed to ALocalizeFail. A nonempty result is
    /// not processed here.
    /// </summary>
    private void ALocalizeSucc(string strresult)
    {
        if (string.IsNullOrEmpty(strresult))
        {
            ALocalizeFail(new IVServerFormat.SvError(IVServerFormat.eErrorCode.NULL_OR_EMPTY));
            return;
        }
    }

    /// <summary>
    /// brecheck asks whether a download should be considered, and brefresh forces a reload from
    /// disk even if a sprite is cached. SvEventImage calls back with false and true after writing a
    /// new file.
    /// </summary>
    private void SetEventImage(string strpath, Action<Sprite> actionfinish, bool brecheck, bool brefresh)
    {
        if (string.IsNullOrEmpty(strpath))
            return;

        // Local file location: persistentDataPath joined with the Events path filled in with
        // strpath.
        String localPath = FormatString.CombineAllString(new string[] { Application.persistentDataPath, FormatString.StringFormat(PATH_Events, new object[] { strpath }) });

        // The download is skipped only when the list is not being updated, the list knows the
        // path, the hash stored in PlayerPrefs equals the list's HashVersion, and the file exists.
        // In every other case, including an unknown path, SvEventImage is started.
        if (brecheck && !UpdateImgList && dicEventImageList.ContainsKey(strpath))
        {
            string PrefKey = FormatString.StringFormat(PREFS_Events, new object[] { strpath });
            if (dicEventImageList[strpath].HashVersion.Equals(PlayerPrefs.GetString(PrefKey, "")))
            {
                if (File.Exists(localPath))
                    brecheck = false;
            }
        }

        // The download runs in parallel, and the code below still answers from the cache or the
        // current file. A caller can therefore get the old image now and the new one later.
        if (brecheck)
        {
            StartCoroutine(SvEventImage(strpath, localPath, actionfinish));
        }

        // On the first request for a path there is no cache entry, so the file is read. Later
        // requests with a matching hash return the cached sprite without any disk access.
        if (!brefresh && dicEventImage.ContainsKey(strpath))
        {
            actionfinish(dicEventImage[strpath]);
            return;
        }

        // No file yet means no callback now. The callback comes only when SvEventImage finishes
        // and calls back into this method.
        if (File.Exists(localPath) == false)
            return;

        byte[] byteimage = File.ReadAllBytes(localPath);
        Texture2D texture = null;
        try
        {
            // If creating an ASTC texture throws, the exception is swallowed and the RGBA32
            // texture below is used instead.
            texture = new Texture2D(2, 2, TextureFormat.ASTC_8x8, false);
        }
        catch { }

        if (texture == null)
        {
            texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        }
        texture.filterMode = FilterMode.Bilinear;
        // LoadImage resizes the texture to the decoded image's own size and format. A file it
        // cannot decode ends the call without a callback.
        if (texture.LoadImage(byteimage) == false)
            return;

        // Pivot (0, 0) is the bottom-left corner, and 100 pixels map to one unit. The rect covers
        // the whole loaded texture.
        var imagesprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 100);
        if (imagesprite == null)
            return;

        // A refresh replaces the earlier sprite for the same path. The old texture is not
        // destroyed here.
        if (dicEventImage.ContainsKey(strpath))
            dicEventImage[strpath] = imagesprite;
        else
            dicEventImage.Add(strpath, imagesprite);

        actionfinish(imagesprite);
    }

    /// <summary>
    /// Downloads ImgList.txt, parses it as an ABInfoList, and merges its entries into
    /// dicEventImageList.
    /// </summary>
    IEnumerator SvEventImageList()
    {
        // Set before the first yield, so SetEventImage and RequestEventImageList see the update as
        // running from this frame on.
        UpdateImgList = true;

        CheckNetwork();
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        UnityWebRequest requestevlist = UnityWebRequest.Get(IVServerFormat.UrlApi.GetAssetUrl("ImgList.txt"));
        yield return requestevlist.SendWebRequest();

        // A network failure clears the running flag so that a later RequestEventImageList can try
        // again, and it shows a popup without finishing the game.
        if (!requestevlist.isDone || requestevlist.result == UnityWebRequest.Result.ConnectionError || requestevlist.downloadHandler.data == null)
        {
            Debug.LogWarning("Error: RecvDataFromServer : " + requestevlist.error);
            Debug.LogWarning(requestevlist.downloadHandler.text);

            requestevlist.Dispose();
            UpdateImgList = false;

            SingleMgr.OpenPopup1Button(LocalizationText.GetText("error_unstablenetwork"));
            yield break;
        }

        string strevresult = requestevlist.downloadHandler.text.Trim();
        // An empty list is treated as fatal and the game finishes.
        if (string.IsNullOrEmpty(strevresult))
        {
            requestevlist.Dispose();
            SingleMgr.OpenPopup1Button("Failed to resources list from server. Please restart the game.", SingleMgr.GameFinishOnly);
            yield break;
        }

        requestevlist.Dispose();

        IVServerFormat.ABInfoList evInfoList = null;

        try
        {
            evInfoList = JsonUtility.FromJson<IVServerFormat.ABInfoList>(strevresult);
        }
        catch (Exception e)
        {
            Debug.Log(strevresult);
            Debug.Log(e.ToString());
            SingleMgr.OpenPopup1Button("Failed to connect server. Please restart the game.", SingleMgr.GameFinishOnly);
            yield break;
        }

        // Entries are merged by Name. A name in the new list overwrites the old entry, and names
        // missing from the new list stay in the dictionary.
        for (int i = 0; i < evInfoList.items.Length; ++i)
        {
            if (dicEventImageList.ContainsKey(evInfoList.items[i].Name))
                dicEventImageList[evInfoList.items[i].Name] = evInfoList.items[i];
            else
                dicEventImageList.Add(evInfoList.items[i].Name, evInfoList.items[i]);
        }

        // Cleared only after the merge, so waiters in SvEventImage see a complete list.
        UpdateImgList = false;
    }

    /// <summary>
    /// Downloads one image to localpath, records its hash version, and then reloads it through
    /// SetEventImage.
    /// </summary>
    IEnumerator SvEventImage(string strpath, string localpath, Action<Sprite> actionfinish)
    {
        // Waits only while a list download is running and the list is still empty. If the list
        // already holds entries from an earlier download, it goes ahead with those.
        while (UpdateImgList && dicEventImageList.Count == 0)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
        }

        // A path that is not in the list ends the download silently, and the caller gets no
        // callback from it.
        if (!dicEventImageList.ContainsKey(strpath))
        {
            yield break;
        }

        // The hash is captured before downloading, so the value saved afterwards matches the list
        // entry this request was based on, even if the list changes in the meantime.
        string strhashversion = dicEventImageList[strpath].HashVersion;
        string strurl = IVServerFormat.UrlApi.GetAssetUrl(FormatString.StringFormat("event/{0}", new object[] { strpath }));

        CheckNetwork();
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return YieldInstructionCache.WaitForSeconds(0.2f);
        }

        UnityWebRequest request = UnityWebRequest.Get(strurl);
        yield return request.SendWebRequest();

        // Unlike the list request, an HTTP error status also counts as a failure here, so an error
        // body is never written as an image file.
        if (!request.isDone || request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError || request.downloadHandler.data == null)
        {
            Debug.LogWarning("Error: RecvDataFromServer : " + request.error);

            request.Dispose();
            yield break;
        }

        // FileMode.Create truncates any existing file, so a shorter new image leaves no old bytes
        // behind.
        FileStream fs = new FileStream(localpath, FileMode.Create);
        try
        {
            // Writes exactly downloadedBytes bytes from the buffer. If the write throws, the hash
            // is not saved, so the next request compares hashes and downloads again.
            fs.Write(request.downloadHandler.data, 0, (int)request.downloadedBytes);
        }
        catch (System.Exception bug)
        {
            Debug.LogWarning("Exception : " + bug.GetType().ToString());
            Debug.LogWarning(bug.Message);
            Debug.LogWarning(bug.StackTrace);
            Debug.LogError(bug.ToString());
            fs.Close();
            request.Dispose();
            yield break;
        }

        fs.Close();
        request.Dispose();

        // The hash is stored only after a complete write, so a matching hash in PlayerPrefs means
        // the file on disk came from that list version.
        string PrefKey = FormatString.StringFormat(PREFS_Events, new object[] { strpath });
        PlayerPrefs.SetString(PrefKey, strhashversion);
        PlayerPrefs.Save();

        // brecheck false prevents another download, and brefresh true skips the cache so the new
        // file replaces the cached sprite and is passed to actionfinish.
        SetEventImage(strpath, actionfinish, false, true);
    }
}

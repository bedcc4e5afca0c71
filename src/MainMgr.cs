/*
 * Runs the title screen from login to entering the game. SingleMgr reports login state through
 * SSetLoginUi, SPlatformLoginSucc and SLoginFail, which choose between the login panels and the
 * start button. Once logged in, LoadUser asks the server for the user record, ALoadUserSucc stores
 * it, and EnterGame builds the in-game object tree and starts the battle. The static S-methods
 * reach the one live instance through curMgr, which Awake sets, so they rely on this screen having
 * been loaded.
 */
using System;
using System.Collections;
using IVDataFormat;
using IVServerFormat;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title screen; SingleMgr reports the login steps here.
/// </summary>
public class MainMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; IsMain reports whether a title screen instance has been made.
    /// </summary>
    private static MainMgr curMgr;

    /// <summary>
    /// Made when the game is entered, with Quit for the back key.
    /// </summary>
    static readonly Type[] arrInGameMgrs =
    {
        typeof(GameUIMgr), typeof(BattleMgr), typeof(MissionMgr), typeof(StageMgr), typeof(DungeonMgr),
        typeof(GuardianMgr), typeof(PvpMgr), typeof(EventMgr), typeof(AdBuffMgr), typeof(ShopMgr),
        typeof(PassMgr), typeof(BagMgr), typeof(ProfileMgr), typeof(QuestMgr), typeof(AttendMgr),
        typeof(EnhanceMgr), typeof(GachaMgr), typeof(TreasureMgr), typeof(SkillMgr), typeof(PetMgr),
        typeof(SettingMgr), typeof(SleepModeMgr), typeof(CustomizeMgr), typeof(NoticeMgr),
        typeof(NotifyMgr), typeof(GoodsInfo), typeof(Quit)
    };

    [SerializeField] Canvas canvasMain;
    [SerializeField] Canvas canvasPopup;
    Transform trfLoginPanels;
    GameObject goBtnStart;

    IVPp1Button ppCheckNet;
    IVPp1Button pp1Button;
    IVPp2Button pp2Button;
    IVPpToast ppToast;

    /// <summary>
    /// Kept so SPlatformLoginSucc and SLoginFail redraw the same panel that was last chosen.
    /// </summary>
    int iLoginPanel = 0;
    /// <summary>
    /// Blocks a second user/load request while one is pending, e.g. the start button pressed while
    /// SSetLoginUi is already loading; only a failure clears it, as success goes on into the game.
    /// </summary>
    bool bLoading = false;

    void Awake()
    {
        curMgr = this;

        trfLoginPanels = canvasMain.transform.Find("LoginPanels");
        trfLoginPanels.Find("btnGuest").GetComponent<Button>().onClick.AddListener(BtnGuest);
        goBtnStart = canvasMain.transform.Find("btnStart").gameObject;
        goBtnStart.GetComponent<Button>().onClick.AddListener(BtnStart);
        // Nothing is offered until the saved login is checked.
        trfLoginPanels.gameObject.SetActive(false);
        goBtnStart.SetActive(false);

        Transform trf = canvasPopup.transform;
        ppCheckNet = InitPopup<IVPp1Button>(trf, "PopupCheckNet");
        pp1Button = InitPopup<IVPp1Button>(trf, "Popup1Button");
        pp2Button = InitPopup<IVPp2Button>(trf, "Popup2Button");
        ppToast = trf.Find("Toast").GetComponent<IVPpToast>();
        ppToast.Init();
        ppToast.gameObject.SetActive(false);
    }

    /// <summary>
    /// Start runs after the Awake calls of the scene's objects, so any call SingleMgr makes back
    /// into this class finds curMgr and the panels already set up.
    /// </summary>
    void Start()
    {
        CoverCamera.Init();
        SingleMgr.Instance.Init();
        SingleMgr.Instance.InitializeSDK();
    }

    /// <summary>
    /// Init runs before the popup is hidden, so it is ready when a static Open wrapper shows it;
    /// the constraint also admits IVPp2Button, which is passed here.
    /// </summary>
    static T InitPopup<T>(Transform trfparent, string strname) where T : IVPp1Button
    {
        T pp = trfparent.Find(strname).GetComponent<T>();
        pp.Init();
        pp.gameObject.SetActive(false);
        return pp;
    }

    public static bool IsMain()
    {
        return curMgr != null;
    }

    public static void SOpenPopupCheckNet(string strmsg, Action actionyes, string strtitle, string stryes, bool bclose, float ftime, int igroup)
    {
        curMgr.ppCheckNet.Open(strmsg, actionyes, strtitle, stryes, bclose, ftime, igroup);
    }

    public static void SOpenPopup1Button(string strmsg, Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        curMgr.pp1Button.Open(strmsg, actionyes, strtitle, stryes, bclose, ftime);
    }

    public static void SOpenPopup2Button(string strmsg, Action actionyes, Action actionno, string strtitle, string stryes, string strno)
    {
        curMgr.pp2Button.Open(strmsg, actionyes, actionno, strtitle, stryes, strno);
    }

    public static void SOpenToast(string strmsg, float ftime)
    {
        curMgr.ppToast.Open(strmsg, ftime);
    }

    /// <summary>
    /// ipanel is the login panel offered while logged out (0: the guest login).
    /// </summary>
    public static void SSetLoginUi(int ipanel)
    {
        if (curMgr == null)
            return;
        curMgr.SetLoginUi(ipanel);
        // When the login is already held, the user loads straight away without waiting for the
        // start button.
        if (SingleMgr.UserState == SingleMgr.eUserState.Login)
            curMgr.LoadUser();
    }

    void SetLoginUi(int ipanel)
    {
        iLoginPanel = ipanel;
        bool blogout = SingleMgr.UserState == SingleMgr.eUserState.Logout;
        // Only the chosen child shows, and only while logged out: with ipanel 0 and Logout, child
        // 0 shows and the rest hide, while in Login state the panels and their container hide and
        // only btnStart shows.
        for (int i = 0; i < trfLoginPanels.childCount; i++)
            trfLoginPanels.GetChild(i).gameObject.SetActive(blogout && i == iLoginPanel);
        trfLoginPanels.gameObject.SetActive(blogout);
        goBtnStart.SetActive(SingleMgr.UserState == SingleMgr.eUserState.Login);
    }

    public void BtnGuest()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        SingleMgr.AuthAnonymous();
    }

    public void BtnStart()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        LoadUser();
    }

    public static void SPlatformLoginSucc()
    {
        Debug.Log("MainMgr - platform login");
        curMgr.SetLoginUi(curMgr.iLoginPanel);
        curMgr.LoadUser();
    }

    /// <summary>
    /// The error was already shown by SingleMgr; the login panel is offered again.
    /// </summary>
    public static void SLoginFail()
    {
        curMgr.SetLoginUi(curMgr.iLoginPanel);
    }

    void LoadUser()
    {
        if (bLoading)
            return;
        bLoading = true;
        // The reply is read as nUserReturn and handed to ALoadUserSucc or ALoadUserFail.
        SvConnectManager.Instance.RequestSvGet(true, 2, UrlApi.GetUrl("user/load"), typeof(nUserReturn), ALoadUserSucc, ALoadUserFail, false);
    }

    void ALoadUserFail(SvError error)
    {
        // Clearing the flag lets the start button try the load again.
        bLoading = false;
    }

    void ALoadUserSucc(object result)
    {
        nUserReturn user = result as nUserReturn;
        // A reply that doesn't cast to nUserReturn goes down the failure path as NULL_OR_EMPTY.
        if (user == null)
        {
            ALoadUserFail(new SvError(eErrorCode.NULL_OR_EMPTY));
            return;
        }
        // Local data is loaded, the server's user record applied and server time set before
        // EnterGame runs, as EnterGame and the managers read PlayData.
        DataHandler.LoadData();
        DataHandler.SetUserData(user);
        TimeUtils.SetNetworkTime(user.serverTime, true);
        Debug.Log("MainMgr - user loaded, stage " + DataHandler.PlayData.curStage);
        StartCoroutine(EnterGame());
    }

    /// <summary>
    /// Makes the in-game managers, lets them start for a frame, then starts the battle and play.
    /// </summary>
    IEnumerator EnterGame()
    {
        DataHandler.SetBuffStats();

        var trfGame = new GameObject("InGame").transform;
        var rig = new GameObject("CameraRig").AddComponent<IVCameraController>();
        rig.transform.SetParent(trfGame);
        // A new GameObject has no children, so the camera at child 0 must be made by
        // IVCameraController when it is added.
        Camera camMain = rig.transform.GetChild(0).GetComponent<Camera>();
        Camera camUI = new GameObject("UICamera").AddComponent<Camera>();
        camUI.transform.SetParent(trfGame);
        // Each manager gets its own object named after its type, all under the one InGame root.
        foreach (Type t in arrInGameMgrs)
            new GameObject(t.Name).AddComponent(t).transform.SetParent(trfGame);
        // The joystick sits directly under a canvas of the UI camera.
        Canvas canvasPad = new GameObject("canvasPad").AddComponent<Canvas>();
        canvasPad.worldCamera = camUI;
        canvasPad.transform.SetParent(trfGame);
        var goPad = new GameObject("VirtualPad");
        goPad.transform.SetParent(canvasPad.transform);
        goPad.AddComponent<VirtualPad>();
        VirtualPad.setCamera(camUI);
        // AddComponent already ran each Awake; waiting a frame lets the new managers run Start
        // before the static calls below use them.
        yield return null;

        // The title canvas is hidden only after the game objects exist, so the screen doesn't go
        // empty for that frame.
        canvasMain.gameObject.SetActive(false);
        SvConnectManager.Instance.RequestEventImageList(false);
        MissionMgr.SLocalize();
        BattleMgr.SInit(camMain, camUI);
        BattleMgr.SSetPet(DataHandler.PlayData.usePreset);
        BattleMgr.SSetGuardian();
        BattleMgr.SInitCostume();
        // Costume setup finishes over later frames; the stage starts only once BattleMgr.I_InitCos
        // has counted down to zero.
        while (BattleMgr.I_InitCos > 0)
            yield return null;
        BattleMgr.SInitStage();
        // Play is switched on last, after the stage exists.
        SingleMgr.SetPlay(true);
        Debug.Log("MainMgr - play");
    }
}

using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title screen: its login panels and start button, and the popups shown before the game is
/// entered. SingleMgr reports the login steps here.
/// </summary>
public class MainMgr : MonoBehaviour
{
    private static MainMgr curMgr;

    /// <summary>
    /// Firebase answers on a worker thread, and SingleMgr passes those answers straight on; a call
    /// from another thread waits here and runs on the next Update.
    /// </summary>
    static readonly ConcurrentQueue<Action> queueMain = new ConcurrentQueue<Action>();
    static int iMainThread = -1;

    [SerializeField] Canvas canvasMain;
    [SerializeField] Canvas canvasPopup;
    Transform trfLoginPanels;
    GameObject goBtnStart;

    IVPp1Button ppCheckNet;
    IVPp1Button pp1Button;
    IVPp2Button pp2Button;
    IVPpToast ppToast;

    int iLoginPanel = 0;
    bool bPlatformLogin = false;

    void Awake()
    {
        curMgr = this;
        iMainThread = Thread.CurrentThread.ManagedThreadId;
        while (queueMain.TryDequeue(out _)) { }

        trfLoginPanels = canvasMain.transform.Find("LoginPanels");
        goBtnStart = canvasMain.transform.Find("btnStart").gameObject;

        Transform trf = canvasPopup.transform;
        ppCheckNet = InitPopup<IVPp1Button>(trf, "PopupCheckNet");
        pp1Button = InitPopup<IVPp1Button>(trf, "Popup1Button");
        pp2Button = InitPopup<IVPp2Button>(trf, "Popup2Button");
        ppToast = trf.Find("Toast").GetComponent<IVPpToast>();
        ppToast.Init();
        ppToast.gameObject.SetActive(false);
    }

    static T InitPopup<T>(Transform trfparent, string strname) where T : IVPp1Button
    {
        T pp = trfparent.Find(strname).GetComponent<T>();
        pp.Init();
        pp.gameObject.SetActive(false);
        return pp;
    }

    void Update()
    {
        while (queueMain.TryDequeue(out Action action))
            action();
    }

    static void RunOnMain(Action action)
    {
        if (curMgr == null)
            return;
        if (Thread.CurrentThread.ManagedThreadId == iMainThread)
            action();
        else
            queueMain.Enqueue(action);
    }

    public static bool IsMain()
    {
        return curMgr != null;
    }

    public static void SOpenPopupCheckNet(string strmsg, Action actionyes, string strtitle, string stryes, bool bclose, float ftime, int igroup)
    {
        RunOnMain(() => curMgr.ppCheckNet.Open(strmsg, actionyes, strtitle, stryes, bclose, ftime, igroup));
    }

    public static void SOpenPopup1Button(string strmsg, Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        RunOnMain(() => curMgr.pp1Button.Open(strmsg, actionyes, strtitle, stryes, bclose, ftime));
    }

    public static void SOpenPopup2Button(string strmsg, Action actionyes, Action actionno, string strtitle, string stryes, string strno)
    {
        RunOnMain(() => curMgr.pp2Button.Open(strmsg, actionyes, actionno, strtitle, stryes, strno));
    }

    public static void SOpenToast(string strmsg, float ftime)
    {
        RunOnMain(() => curMgr.ppToast.Open(strmsg, ftime));
    }

    /// <summary>
    /// ipanel is the login panel offered while logged out (0: the guest login). Once logged in the
    /// panels give way to the start button.
    /// </summary>
    public static void SSetLoginUi(int ipanel)
    {
        RunOnMain(() => curMgr.SetLoginUi(ipanel));
    }

    void SetLoginUi(int ipanel)
    {
        iLoginPanel = ipanel;
        bool blogout = SingleMgr.UserState == SingleMgr.eUserState.Logout;
        for (int i = 0; i < trfLoginPanels.childCount; i++)
            trfLoginPanels.GetChild(i).gameObject.SetActive(blogout && i == iLoginPanel);
        trfLoginPanels.gameObject.SetActive(blogout);
        // While the login is refreshed or the user loads, neither is offered.
        goBtnStart.SetActive(SingleMgr.UserState == SingleMgr.eUserState.Login);
    }

    /// <summary>
    /// A platform login finished (SingleMgr holds the user and token); the title shows the start
    /// button.
    /// </summary>
    public static void SPlatformLoginSucc()
    {
        RunOnMain(() =>
        {
            curMgr.bPlatformLogin = true;
            Debug.Log("MainMgr - platform login");
            curMgr.SetLoginUi(curMgr.iLoginPanel);
        });
    }

    /// <summary>
    /// The error was already shown by SingleMgr; the login panel is offered again.
    /// </summary>
    public static void SLoginFail()
    {
        RunOnMain(() =>
        {
            curMgr.bPlatformLogin = false;
            curMgr.SetLoginUi(curMgr.iLoginPanel);
        });
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using IVDataFormat;

public class GameUIMgr : MonoBehaviour
{
    private static GameUIMgr curMgr;

    const float F_GoodsLineHeight = 140f;

    [SerializeField] Canvas canvasPopup;
    [SerializeField] TextMeshProUGUI txtPlayerLv;
    [SerializeField] GameObject goHotTime;
    [SerializeField] TextMeshProUGUI txtTestLog;

    IVPp1Button ppCheckNet;
    IVPp1Button pp1Button;
    IVPp2Button pp2Button;
    IVPpGoods ppGoods;
    RectTransform rtrfGoodsWrapper;
    /// <summary>
    /// A type is a toast object of its own, so toasts of different types can show together.
    /// </summary>
    readonly Dictionary<int, IVPpToast> dicToasts = new Dictionary<int, IVPpToast>();

    /// <summary>
    /// Popups and toasts open now: each open adds one, each close reported by a popup takes one.
    /// </summary>
    int iOpenPopup = 0;

    void Awake()
    {
        curMgr = this;

        Transform trf = canvasPopup.transform;
        ppCheckNet = InitPopup<IVPp1Button>(trf, "PopupCheckNet");
        pp1Button = InitPopup<IVPp1Button>(trf, "Popup1Button");
        pp2Button = InitPopup<IVPp2Button>(trf, "Popup2Button");

        ppGoods = trf.Find("PopupGoods").GetComponent<IVPpGoods>();
        ppGoods.Init();
        ppGoods.gameObject.SetActive(false);
        rtrfGoodsWrapper = ppGoods.transform.Find("wrapper").GetComponent<RectTransform>();
    }

    static T InitPopup<T>(Transform trfparent, string strname) where T : IVPp1Button
    {
        T pp = trfparent.Find(strname).GetComponent<T>();
        pp.Init();
        pp.gameObject.SetActive(false);
        return pp;
    }

    IVPpToast GetToast(int itype)
    {
        IVPpToast toast;
        if (!dicToasts.TryGetValue(itype, out toast))
        {
            toast = canvasPopup.transform.Find(FormatString.CombineAll("Toast", itype)).GetComponent<IVPpToast>();
            toast.Init();
            toast.gameObject.SetActive(false);
            dicToasts.Add(itype, toast);
        }
        return toast;
    }

    /// <summary>
    /// The network-check popup is a popup of its own, so it can show over a one-button popup.
    /// </summary>
    public static void SOpenPopupCheckNet(string strmsg, Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr == null)
            return;
        curMgr.OpenPopup(curMgr.ppCheckNet, strmsg, actionyes, strtitle, stryes, bclose, ftime);
    }

    public static void SOpenPopup1Button(string strmsg, Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f)
    {
        if (curMgr == null)
            return;
        curMgr.OpenPopup(curMgr.pp1Button, strmsg, actionyes, strtitle, stryes, bclose, ftime);
    }

    void OpenPopup(IVPp1Button pp, string strmsg, Action actionyes, string strtitle, string stryes, bool bclose, float ftime)
    {
        // Opening an open popup again replaces its message; it is still one popup.
        if (!pp.IsOpen())
            iOpenPopup++;
        pp.Open(strmsg, actionyes, strtitle, stryes, bclose, ftime);
    }

    public static void SOpenPopup2Button(string strmsg, Action actionyes = null, Action actionno = null, string strtitle = null, string stryes = null, string strno = null, int igroup = -1)
    {
        if (curMgr == null)
            return;
        if (!curMgr.pp2Button.IsOpen())
            curMgr.iOpenPopup++;
        curMgr.pp2Button.Open(strmsg, actionyes, actionno, strtitle, stryes, strno, igroup);
    }

    /// <summary>
    /// Closes the two-button popup as No if it was opened with this group; a closed popup is left
    /// alone, so its No action cannot run twice.
    /// </summary>
    public static void SClosePopup2Button(int igroup)
    {
        if (curMgr == null || !curMgr.pp2Button.IsOpen())
            return;
        curMgr.pp2Button.CloseGroup(igroup);
    }

    public static void SOpenToast(string strmsg, float ftime, int itype)
    {
        if (curMgr == null)
            return;
        // A toast already showing reports its own close when it is reopened.
        curMgr.iOpenPopup++;
        curMgr.GetToast(itype).Open(strmsg, ftime);
    }

    public static void SOpenPopupGoods(nGoods[] goods, Action actionyes, string strtitle)
    {
        if (curMgr == null)
            return;
        if (!curMgr.ppGoods.IsOpen())
            curMgr.iOpenPopup++;
        curMgr.ppGoods.Open(goods, actionyes, strtitle);
    }

    public static void SOnClosePopup()
    {
        if (curMgr != null && curMgr.iOpenPopup > 0)
            curMgr.iOpenPopup--;
    }

    /// <summary>
    /// The help popup counts as an open popup like the others.
    /// </summary>
    public static void SOnCloseHelp()
    {
        SOnClosePopup();
    }

    public static void SetLineSML(int iline)
    {
        if (curMgr == null)
            return;
        Vector2 size = curMgr.rtrfGoodsWrapper.sizeDelta;
        size.y = F_GoodsLineHeight * Mathf.Clamp(iline, 1, 3);
        curMgr.rtrfGoodsWrapper.sizeDelta = size;
    }

    public static void SSetPlayerLv()
    {
        if (curMgr == null)
            return;
        curMgr.txtPlayerLv.text = FormatString.CombineAll("Lv.", DataHandler.PlayData.playerLv);
    }

    public static void SSetActiveHotTime(bool bactive)
    {
        if (curMgr == null)
            return;
        curMgr.goHotTime.SetActive(bactive);
    }

    public static void SPrintTestLog(string strlog)
    {
        Debug.Log(FormatString.CombineAllString("[Test] ", strlog));
        if (curMgr == null)
            return;
        curMgr.txtTestLog.gameObject.SetActive(SettingMgr.SGetTest());
        curMgr.txtTestLog.text = strlog;
    }
}

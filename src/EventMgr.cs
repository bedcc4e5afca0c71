using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using IVDataFormat;

/// <summary>
/// Events: the hot time (event 5) that raises the drop rates while it runs, the event list with a
/// tab for each running event, the event screen opened from a tab, the trade event's exchange and
/// the grow event's mission rewards.
/// </summary>
public class EventMgr : MonoBehaviour
{
    private static EventMgr curMgr;

    const int I_HotTimeKey = 5;
    /// <summary>
    /// Whether the hot time's stats are on in BuffMgr; it changes only through CheckHotTimeOnOff.
    /// </summary>
    static bool bHotTime = false;

    [SerializeField] Canvas canvasList;
    [SerializeField] EventTab prfEventTab;
    /// <summary>
    /// Made when the list first opens.
    /// </summary>
    List<EventTab> listTabs;

    [SerializeField] Canvas canvasUi;
    Image imgEvent;
    Image imgBg;
    TextMeshProUGUI txtTitle;
    TextMeshProUGUI txtExplain;
    TextMeshProUGUI txtTimer;
    GameObject goShopTimer;
    TextMeshProUGUI txtShopTimer;

    /// <summary>
    /// The trade waiting for the server save; 0 when none.
    /// </summary>
    int iTradeId = 0;

    void Awake()
    {
        curMgr = this;
        Transform trf = canvasUi.transform;
        imgEvent = trf.Find("imgEvent").GetComponent<Image>();
        imgBg = trf.Find("imgBg").GetComponent<Image>();
        txtTitle = trf.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtExplain = trf.Find("txtExplain").GetComponent<TextMeshProUGUI>();
        txtTimer = trf.Find("txtTimer").GetComponent<TextMeshProUGUI>();
        goShopTimer = trf.Find("ShopTimer").gameObject;
        txtShopTimer = goShopTimer.transform.Find("txtTimer").GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
        canvasList.enabled = false;
    }

    void Start()
    {
        SetHotTimeTimer();
    }

    /// <summary>
    /// A date read with an offset comes in as local time; TimeUtils.Now is UTC.
    /// </summary>
    static DateTime ToUtc(DateTime date)
    {
        return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
    }

    #region Hot time

    /// <summary>
    /// Hot time runs from event 5's startAt to its endAt; the stats and the display change only
    /// when it turns on or off.
    /// </summary>
    public static void CheckHotTimeOnOff()
    {
        dEvent hot = DataHandler.GetEvent(I_HotTimeKey);
        DateTime now = TimeUtils.Now();
        bool bon = hot != null && ToUtc(hot.startAt) <= now && now < ToUtc(hot.endAt);
        if (bon == bHotTime)
            return;
        bHotTime = bon;
        if (bon)
            BuffMgr.Instance.OnHotTime();
        else
            BuffMgr.Instance.OffHotTime();
        GameUIMgr.SSetActiveHotTime(bon);
    }

    public static void HotTimeTimerSet()
    {
        if (curMgr != null)
            curMgr.SetHotTimeTimer();
    }

    /// <summary>
    /// Checks the hot time now and arms a check for its next start or end, so it turns at that
    /// moment rather than at the next minute's check.
    /// </summary>
    void SetHotTimeTimer()
    {
        CheckHotTimeOnOff();
        CancelInvoke("HotTimeSwitch");
        dEvent hot = DataHandler.GetEvent(I_HotTimeKey);
        if (hot == null)
            return;
        DateTime now = TimeUtils.Now();
        DateTime next = now < ToUtc(hot.startAt) ? ToUtc(hot.startAt) : ToUtc(hot.endAt);
        if (next > now)
            Invoke("HotTimeSwitch", (float)(next - now).TotalSeconds);
    }

    void HotTimeSwitch()
    {
        SetHotTimeTimer();
    }

    #endregion

    #region Event list and screen

    /// <summary>
    /// One tab for each event that has not ended, as the list first opens; one not started yet
    /// counts down to its start.
    /// </summary>
    public void OpenEventList()
    {
        if (listTabs == null)
        {
            listTabs = new List<EventTab>();
            DateTime now = TimeUtils.Now();
            foreach (dEvent ev in DataHandler.GetEvents().Values)
            {
                if (now >= ToUtc(ev.endAt))
                    continue;
                EventTab tab = Instantiate(prfEventTab, canvasList.transform);
                tab.SetKey(ev.id);
                tab.FirstOpen();
                listTabs.Add(tab);
            }
        }
        else
        {
            foreach (EventTab tab in listTabs)
                tab.SecondOpen();
        }
        canvasList.enabled = true;
    }

    public void CloseEventList()
    {
        canvasList.enabled = false;
        foreach (EventTab tab in listTabs)
            tab.Close();
    }

    public static void SOpenEvent(int key, Sprite img, Color bg, string title, string explain, string timer, string shopTimer = null, bool soloupdate = true)
    {
        if (curMgr != null)
            curMgr.OpenEvent(key, img, bg, title, explain, timer, shopTimer, soloupdate);
    }

    void OpenEvent(int key, Sprite img, Color bg, string title, string explain, string timer, string shopTimer, bool soloupdate)
    {
        imgEvent.sprite = img;
        imgBg.color = bg;
        txtTitle.text = title;
        txtExplain.text = explain;
        txtTimer.text = timer;
        goShopTimer.SetActive(!soloupdate);
        txtShopTimer.text = shopTimer ?? "";
        canvasUi.enabled = true;
    }

    public void CloseEvent()
    {
        canvasUi.enabled = false;
    }

    #endregion

    #region Trade and grow missions

    /// <summary>
    /// Exchanges trade points for a row of the EventTrade table; with unsaved data the exchange
    /// waits for the server save.
    /// </summary>
    public void BtnTrade(int id)
    {
        iTradeId = id;
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataEventTradeConsume();
        else
            TradeTry();
    }

    public static void SSVTradeTry()
    {
        if (curMgr != null)
            curMgr.TradeTry();
    }

    void TradeTry()
    {
        dContentReward row = DataHandler.GetEventTrade(iTradeId);
        iTradeId = 0;
        if (row == null)
            return;
        nPlayEvent trade = DataHandler.GetPlayEventTrade();
        if (trade.point < row.cost)
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nogood"), 2f, 1);
            return;
        }
        trade.point -= row.cost;
        trade.count++;
        nGoods[] goods = DataHandler.ToGoods(row.rewards, 1);
        DataHandler.AddGoods(goods, DataHandler.Goods, true);
        GameUIMgr.SOpenPopupGoods(goods, null, null);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);
    }

    /// <summary>
    /// Claims a grow mission; with unsaved data the claim waits for the server save.
    /// </summary>
    public void BtnGrowQuest(int id)
    {
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataGQuest(id);
        else
            ClearGrowMissionQuest(id);
    }

    public static void SClearGrowMissionQuest(int id)
    {
        if (curMgr != null)
            curMgr.ClearGrowMissionQuest(id);
    }

    /// <summary>
    /// A grow mission pays once, when its condition is met.
    /// </summary>
    void ClearGrowMissionQuest(int id)
    {
        dMission quest = DataHandler.GetGrowQuest(id);
        nPlayContent content = DataHandler.PlayContent;
        if (quest == null || content.growQuestClear.Contains(id))
            return;
        if (DataHandler.isClearAchievements(new nAchivement(eContentType.QuestMission, quest.condType, quest.condValue, quest.id)) <= 0)
            return;
        content.growQuestClear.Add(id);
        DataHandler.SaveContent();
        nGoods[] goods = DataHandler.ToGoods(quest.rewards, 1);
        DataHandler.AddGoods(goods, DataHandler.Goods, true);
        GameUIMgr.SOpenPopupGoods(goods, null, null);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);
    }

    #endregion
}

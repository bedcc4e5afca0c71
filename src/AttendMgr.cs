/*
 * Grants the attendance reward at most once per game day, checked at start and again through
 * AttendReckeck, then opens the window on the first tab.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

public class AttendMgr : MonoBehaviour
{
    private static AttendMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject[] goTabs;
    TextMeshProUGUI txtDay;

    int iTab = 0;

    void Awake()
    {
        curMgr = this;
        txtDay = canvasUi.transform.Find("txtDay").GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
    }

    /// <summary>
    /// A game started on a new day attends as the daily reset does.
    /// </summary>
    void Start()
    {
        Attend();
    }

    public static void AttendReckeck()
    {
        if (curMgr != null)
            curMgr.Attend();
    }

    void Attend()
    {
        nPlayContent content = DataHandler.PlayContent;
        dContentReward[] rows = DataHandler.GetAttends();
        // The saved attendDay keeps a second reward from being given on the same day.
        if (content.attendDay >= DataHandler.GetDayKey() || rows.Length == 0)
            return;
        content.attendDay = DataHandler.GetDayKey();
        // The count cycles through the table: with 7 rows, 7 becomes 1 and 0 becomes 1, and the
        // reward is the row at count minus 1.
        content.attendCnt = content.attendCnt % rows.Length + 1;
        DataHandler.SaveContent();
        DataHandler.AddRecord(eCondition.PlayAtttend, 1);
        DataHandler.AddGoods(DataHandler.ToGoods(rows[content.attendCnt - 1].rewards, 1), DataHandler.Goods, true);
        OpenAttend(0);
    }

    public static void SMoveAttend(eEventMoveType type)
    {
        if (curMgr == null)
            return;
        switch (type)
        {
            case eEventMoveType.Attend10: curMgr.OpenAttend(1); break;
            case eEventMoveType.Attend7: curMgr.OpenAttend(2); break;
            default: curMgr.OpenAttend(0); break;
        }
    }

    public void OpenAttend(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        // The day shown is the attendance count, not the calendar day.
        txtDay.text = FormatString.StringFormat(LocalizationText.GetText("attend_day"), DataHandler.PlayContent.attendCnt);
        canvasUi.enabled = true;
    }

    public void CloseAttend()
    {
        canvasUi.enabled = false;
    }
}

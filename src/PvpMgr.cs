/*
 * Runs the weekly PvP reward track. Each finished PvP battle counts as one try of the week, and
 * the try count raises DataHandler.pvpPlay.availWeeklyIndex to the highest reward id it has
 * reached, while rewardWeekly holds the last id claimed. Rewards are claimed one at a time, in
 * rising id order, through GetReward, and the badge is on while the next one is reached. CheckWeek
 * runs before any read or change, so a new week key clears the tries, the reached index and the
 * claimed id before they are used. The result screen shows the battle's outcome and calls
 * BattleMgr.SExitPvp when it is closed.
 */
using System.Numerics;
using UnityEngine;
using TMPro;
using IVDataFormat;

public class PvpMgr : MonoBehaviour
{
    private static PvpMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] Canvas canvasResult;
    [SerializeField] GameObject goBadge;
    GameObject goWin;
    GameObject goLose;
    TextMeshProUGUI txtMyPct;
    TextMeshProUGUI txtEnemyPct;
    TextMeshProUGUI txtMyDmg;
    TextMeshProUGUI txtEnemyDmg;
    TextMeshProUGUI txtTry;
    Transform trfRewards;
    PvpRewItem[] rewItems;

    void Awake()
    {
        curMgr = this;
        // The children are found by name under the two canvases; if a name is missing in the
        // scene, Find returns null and the following .gameObject or GetComponent throws.
        Transform trf = canvasResult.transform;
        goWin = trf.Find("Win").gameObject;
        goLose = trf.Find("Lose").gameObject;
        txtMyPct = trf.Find("txtMyPct").GetComponent<TextMeshProUGUI>();
        txtEnemyPct = trf.Find("txtEnemyPct").GetComponent<TextMeshProUGUI>();
        txtMyDmg = trf.Find("txtMyDmg").GetComponent<TextMeshProUGUI>();
        txtEnemyDmg = trf.Find("txtEnemyDmg").GetComponent<TextMeshProUGUI>();
        txtTry = canvasUi.transform.Find("txtTry").GetComponent<TextMeshProUGUI>();
        trfRewards = canvasUi.transform.Find("Rewards");
        canvasUi.enabled = false;
        canvasResult.enabled = false;
    }

    void Start()
    {
        CheckWeek();
        SetBadge();
    }

    static void CheckWeek()
    {
        nPlayContent content = DataHandler.PlayContent;
        // An unchanged week key means there is nothing to reset; otherwise content and play data
        // are both saved straight away.
        if (content.pvpWeek == DataHandler.GetWeekKey())
            return;
        content.pvpWeek = DataHandler.GetWeekKey();
        content.pvpWeekTry = 0;
        // With rewardWeekly at 0, only rows with ids above 0 can be next, and -1 is below all of
        // them, so GetNextReward gives null until ResultPvp raises the index.
        DataHandler.pvpPlay.availWeeklyIndex = -1;
        DataHandler.pvpPlay.rewardWeekly = 0;
        DataHandler.SaveContent();
        DataHandler.SaveData();
    }

    /// <summary>
    /// The lowest id above the last claimed, if the week's tries reached it.
    /// </summary>
    static dPvpRew GetNextReward()
    {
        dPvpRew next = null;
        foreach (dPvpRew row in DataHandler.GetPvpRewards())
        {
            if (row.id > DataHandler.pvpPlay.rewardWeekly && (next == null || row.id < next.id))
                next = row;
        }
        // Example: rewardWeekly 2 with rows 1, 2, 3 and 4 picks 3. It is returned when
        // availWeeklyIndex is 3 or more, and gives null when the index is still 2.
        if (next == null || DataHandler.pvpPlay.availWeeklyIndex < next.id)
            return null;
        return next;
    }

    void SetBadge()
    {
        goBadge.SetActive(GetNextReward() != null);
    }

    public void OpenPvp()
    {
        CheckWeek();
        RefreshRewards();
        canvasUi.enabled = true;
    }

    public void ClosePvp()
    {
        canvasUi.enabled = false;
    }

    void RefreshRewards()
    {
        dPvpRew[] rows = DataHandler.GetPvpRewards();
        // Built on the first refresh only. Item i is the child named PvpRewItem plus i, so the
        // scene needs one such child per reward row.
        if (rewItems == null)
        {
            rewItems = new PvpRewItem[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                rewItems[i] = trfRewards.Find("PvpRewItem" + i).GetComponent<PvpRewItem>();
                rewItems[i].InitCell();
            }
        }
        // Bounded by both lengths so the loop stays in range if the row count differs from the
        // items built on the first call.
        for (int i = 0; i < rows.Length && i < rewItems.Length; i++)
            rewItems[i].SetData(rows[i].id);
        txtTry.text = FormatString.TextInt(DataHandler.PlayContent.pvpWeekTry);
        SetBadge();
    }

    /// <summary>
    /// result 1 is a win, 2 a loss; the percentages are each side's HP left.
    /// </summary>
    public static void SResultPvp(int result, int myPct, int enemyPct, BigInteger myDmg, BigInteger enemyDmg)
    {
        if (curMgr != null)
            curMgr.ResultPvp(result, myPct, enemyPct, myDmg, enemyDmg);
    }

    void ResultPvp(int result, int myPct, int enemyPct, BigInteger myDmg, BigInteger enemyDmg)
    {
        CheckWeek();
        nPlayContent content = DataHandler.PlayContent;
        // The try is counted before the unlock check. Example: rows with ids 1, 2 and 3 need
        // condValue 1, 3 and 5; the first try sets the index to 1, and the third try sets it to 2.
        content.pvpWeekTry++;
        foreach (dPvpRew row in DataHandler.GetPvpRewards())
        {
            if (row.condValue <= content.pvpWeekTry && row.id > DataHandler.pvpPlay.availWeeklyIndex)
                DataHandler.pvpPlay.availWeeklyIndex = row.id;
        }
        DataHandler.SaveContent();
        DataHandler.SaveData();

        // Any result other than 1 or 2 hides both the win and the lose objects.
        goWin.SetActive(result == 1);
        goLose.SetActive(result == 2);
        txtMyPct.text = FormatString.CombineAll(myPct, "%");
        txtEnemyPct.text = FormatString.CombineAll(enemyPct, "%");
        txtMyDmg.text = FormatString.BigIntString1(myDmg);
        txtEnemyDmg.text = FormatString.BigIntString1(enemyDmg);
        canvasResult.enabled = true;
        SetBadge();
    }

    public void CloseResult()
    {
        canvasResult.enabled = false;
        BattleMgr.SExitPvp();
    }

    public static void SGetReward()
    {
        if (curMgr != null)
            curMgr.GetReward();
    }

    void GetReward()
    {
        CheckWeek();
        dPvpRew row = GetNextReward();
        if (row == null)
            return;
        // Recording the claimed id first makes the next GetNextReward look past this row.
        DataHandler.pvpPlay.rewardWeekly = row.id;
        nGoods[] goods = { new nGoods { propertyType = row.rewardType, propertyId = row.rewardId, propertyCount = row.rewardCount } };
        DataHandler.AddGoods(goods, DataHandler.Goods, true);
        GameUIMgr.SOpenPopupGoods(goods, null, null);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);
        RefreshRewards();
    }
}

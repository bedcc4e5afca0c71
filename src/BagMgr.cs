/*
 * Runs the bag window: a badge shown while any box count is above zero, the tab chosen by move
 * type, the reroll price for the extra-effect slots, and the opening of consumable boxes. Opening
 * goes through BtnUseConsume, which either opens the box at once or first calls the save and
 * leaves the opening to SUseConsumeSv; iUseBoxId carries the box between the two.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

public class BagMgr : MonoBehaviour
{
    private static BagMgr curMgr;

    /// <summary>
    /// The type looked up in the EfcAddCost table for the bag's reroll price.
    /// </summary>
    const int I_EfcAddType = 200;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject goBadge;
    [SerializeField] GameObject[] goTabs;
    [SerializeField] EfcAddItem[] efcAddItems;
    TextMeshProUGUI txtEfcAddCost;

    int iTab = 0;
    /// <summary>
    /// The box waiting to be opened; 0 when none.
    /// </summary>
    int iUseBoxId = 0;
    int iEfcAddCost = 0;

    void Awake()
    {
        curMgr = this;
        txtEfcAddCost = canvasUi.transform.Find("txtEfcAddCost").GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
    }

    void Start()
    {
        SetBadge();
    }

    public static void SSetBadge()
    {
        if (curMgr != null)
            curMgr.SetBadge();
    }

    void SetBadge()
    {
        bool bhave = false;
        foreach (int cnt in DataHandler.GetBoxPlayDatas().boxes.Values)
            bhave |= cnt > 0;
        goBadge.SetActive(bhave);
    }

    /// <summary>
    /// Tabs follow the move types from BagWeapon to BagConsume.
    /// </summary>
    public static void SMoveBag(eEventMoveType type)
    {
        if (curMgr != null)
            curMgr.OpenBag((int)type - (int)eEventMoveType.BagWeapon);
    }

    public void OpenBag(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        // The player's gear data holds no extra lines, so the slots show empty.
        EfcAddItem.SetLines(efcAddItems, null);
        SetEfcAddCost();
        canvasUi.enabled = true;
    }

    public void CloseBag()
    {
        canvasUi.enabled = false;
    }

    public void BtnUseConsume(int boxid)
    {
        iUseBoxId = boxid;
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataBagConsume();
        else
            UseConsume();
    }

    public static void SUseConsumeSv()
    {
        if (curMgr != null)
            curMgr.UseConsume();
    }

    void UseConsume()
    {
        int boxid = iUseBoxId;
        // The id is cleared before the checks, so each chosen box is opened at most once.
        iUseBoxId = 0;
        dContentReward row = DataHandler.GetBoxReward(boxid);
        var boxes = DataHandler.GetBoxPlayDatas().boxes;
        // A box with no reward row, no entry or no count left is not opened and nothing is spent.
        if (row == null || !boxes.TryGetValue(boxid, out int cnt) || cnt <= 0)
            return;
        boxes[boxid] = cnt - 1;
        nGoods[] goods = DataHandler.ToGoods(row.rewards, 1);
        DataHandler.AddGoods(goods, DataHandler.Goods, true);
        GameUIMgr.SOpenPopupGoods(goods, null, null);
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.GetGoods);
        SetBadge();
    }

    public static void SSetEfcAddCost()
    {
        if (curMgr != null)
            curMgr.SetEfcAddCost();
    }

    void SetEfcAddCost()
    {
        // The price depends on how many slots are locked, read from the cost table's list at that
        // count.
        iEfcAddCost = DataHandler.GetEfcAddCostValue(I_EfcAddType, EfcAddItem.CountLocked(efcAddItems));
        txtEfcAddCost.text = FormatString.TextInt(iEfcAddCost);
    }
}

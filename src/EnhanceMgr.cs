/*
 * Runs the enhancement window. Point enhancement spends goods to raise a character stat level and
 * updates the buff. Awakening reroll replaces the unlocked extra ability lines of the current
 * preset, at a cost set by how many lines are locked. A reroll can run once, or in a coroutine
 * that repeats every half second until payment fails or a line of a chosen rarity appears. Point
 * enhancement may wait for a server save first, holding its key in iPointKey until APointEnhance
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using IVDataFormat;

public class EnhanceMgr : MonoBehaviour
{
    private static EnhanceMgr curMgr;

    const int I_TabAwaken = 2;
    const int I_EfcAddType = 0;
    const float F_AutoRerollSec = 0.5f;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject[] goTabs;
    TextMeshProUGUI txtRerollCost;
    Transform trfAwaken;
    AwakenItem[] awakenItems;

    int iTab = 0;
    /// <summary>
    /// The level point waiting for the server save; 0 when none.
    /// </summary>
    int iPointKey = 0;
    int iRerollCost = 0;
    bool bAutoReroll = false;
    Coroutine coAutoReroll;
    /// <summary>
    /// The rarities that stop the auto reroll, by eRarity.
    /// </summary>
    bool[] bAutoRarities = new bool[System.Enum.GetValues(typeof(eRarity)).Length];

    void Awake()
    {
        curMgr = this;
        txtRerollCost = canvasUi.transform.Find("txtRerollCost").GetComponent<TextMeshProUGUI>();
        trfAwaken = canvasUi.transform.Find("Awaken");
        canvasUi.enabled = false;
    }

    /// <summary>
    /// Tabs follow the move types EnhnaceGold, EnhancePoint and EnhanceAwakne.
    /// </summary>
    public static void SMoveEnhance(eEventMoveType type)
    {
        // EnhnaceGold gives tab 0, EnhancePoint tab 1, and EnhanceAwakne tab 2, the awakening tab.
        if (curMgr != null)
            curMgr.OpenEnhance((int)type - (int)eEventMoveType.EnhnaceGold);
    }

    public void OpenEnhance(int itab)
    {
        iTab = itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == iTab);
        if (iTab == I_TabAwaken)
            RefreshAwaken();
        canvasUi.enabled = true;
    }

    public void CloseEnhance()
    {
        // Clearing the flag ends a running auto reroll at its next loop check, after the current
        // wait.
        bAutoReroll = false;
        canvasUi.enabled = false;
    }

    #region Point enhance

    public void BtnPointEnhance(int key)
    {
        // The key is kept so that APointEnhance, called now or later through SAPointEnhance, knows
        // which row to apply.
        iPointKey = key;
        if (DataHandler.IsNeedDataSave)
            SingleMgr.SaveDataPointEnhanceConsume();
        else
            APointEnhance();
    }

    public static void SAPointEnhance()
    {
        if (curMgr != null)
            curMgr.APointEnhance();
    }

    void APointEnhance()
    {
        dPointEnhance row = DataHandler.GetPointEnhance(iPointKey);
        // Cleared before the null check, so each stored key is applied at most once.
        iPointKey = 0;
        if (row == null)
            return;
        dCharStat stat = DataHandler.GetCharLvPoint(row.id);
        // The cost grows linearly from level 1: with cost 100 and costInc 10, level 3 is charged
        // 100 + 10 * 2 = 120.
        if (!DataHandler.UseGoods(row.goodsId, row.cost + row.costInc * (stat.level - 1)))
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nogood"), 2f, 1);
            return;
        }
        stat.level++;
        // Passes the total for the new level, not the step: after rising to level 4 with valueInc
        // 5, it passes 15.
        BuffMgr.Instance.ChangeCharLvPoint(row.effectType, row.valueInc * (stat.level - 1), true);
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    #endregion

    #region Awakening reroll

    /// <summary>
    /// One item per awakening slot, keyed from 1, set up again from the slot data.
    /// </summary>
    void RefreshAwaken()
    {
        if (awakenItems == null)
        {
            awakenItems = new AwakenItem[DataHandler.Const.awakenSlotCount];
            for (int i = 0; i < awakenItems.Length; i++)
            {
                // The children must be named AwakenItem0 upward, one per slot; their keys run from
                // 1 upward.
                awakenItems[i] = trfAwaken.Find("AwakenItem" + i).GetComponent<AwakenItem>();
                awakenItems[i].SetKey(i + 1);
            }
        }
        foreach (AwakenItem item in awakenItems)
            item.FirstOpen();
        CalcRerollCost();
    }

    /// <summary>
    /// An empty line shows no lock toggle, so only a filled line can be locked.
    /// </summary>
    bool IsLineLocked(int i)
    {
        // Reads the lines of the preset in use, so locks are counted against that preset only.
        int[] extras = DataHandler.AwakenSlot.extras[DataHandler.AwakenSlot.usePreset];
        return awakenItems != null && i < awakenItems.Length && i < extras.Length && extras[i] >= 0 && awakenItems[i].GetIsAbilityLock();
    }

    public static bool GetAutoReroll()
    {
        return curMgr != null && curMgr.bAutoReroll;
    }

    public static void RecalculateRerollCost()
    {
        if (curMgr != null)
            curMgr.CalcRerollCost();
    }

    void CalcRerollCost()
    {
        int ilocked = 0;
        // Only the first awaken lines are open, so any locks past that count are ignored; the
        // price depends on how many lines are locked, not which ones.
        for (int i = 0; i < DataHandler.AwakenSlot.awaken; i++)
        {
            if (IsLineLocked(i))
                ilocked++;
        }
        iRerollCost = DataHandler.GetEfcAddCostValue(I_EfcAddType, ilocked);
        txtRerollCost.text = FormatString.TextInt(iRerollCost);
    }

    /// <summary>
    /// Turns a rarity on or off among those that stop the auto reroll.
    /// </summary>
    public static void SetAutoRareity(eRarity rarity)
    {
        // Toggles the flag, so calling twice with the same rarity restores the old setting; the
        // rarity's enum value is the index.
        if (curMgr != null)
            curMgr.bAutoRarities[(int)rarity] = !curMgr.bAutoRarities[(int)rarity];
    }

    public void BtnReroll()
    {
        if (!bAutoReroll)
            Reroll();
    }

    public void BtnAutoReroll()
    {
        bAutoReroll = !bAutoReroll;
        // The old coroutine is always stopped first, so at most one loop runs even after quick
        // double presses.
        if (coAutoReroll != null)
            StopCoroutine(coAutoReroll);
        coAutoReroll = bAutoReroll ? StartCoroutine(AutoReroll()) : null;
    }

    IEnumerator AutoReroll()
    {
        // Stops on -1 (no pool or not enough goods) and on 1 (a wanted rarity was rolled); the
        // flag is cleared either way.
        while (bAutoReroll && Reroll() == 0)
            yield return YieldInstructionCache.WaitForSeconds(F_AutoRerollSec);
        bAutoReroll = false;
    }

    /// <summary>
    /// -1 when it could not be paid, 1 when a stopping rarity came up, otherwise 0.
    /// </summary>
    int Reroll()
    {
        dEfcAddCost row = DataHandler.GetEfcAddCost(I_EfcAddType);
        List<int> ids = new List<int>();
        // The pool is every id of every list under the cost row's group, so an id listed twice is
        // twice as likely for each line.
        if (row != null && DataHandler.GetExtraAbilityIds().TryGetValue(row.group, out var bytype))
        {
            foreach (List<int> list in bytype.Values)
                ids.AddRange(list);
        }
        if (ids.Count == 0)
            return -1;
        // Recalculated right before paying, so lock changes made since the last refresh are
        // charged.
        CalcRerollCost();
        if (!DataHandler.UseGoods(row.goodsId, iRerollCost))
        {
            GameUIMgr.SOpenToast(LocalizationText.GetText("msg_nogood"), 2f, 1);
            return -1;
        }
        nAwakenSlot slot = DataHandler.AwakenSlot;
        int[] extras = slot.extras[slot.usePreset];
        int result = 0;
        for (int i = 0; i < slot.awaken && i < extras.Length; i++)
        {
            if (IsLineLocked(i))
                continue;
            // Random.Range with ints excludes the upper bound, so the pick is always an index from
            // 0 to Count - 1.
            extras[i] = ids[Random.Range(0, ids.Count)];
            if (bAutoRarities[DataHandler.GetExtraAbility(extras[i]).rarity])
                result = 1;
        }
        // The slot is saved first, then the awaken stats are pushed to BuffMgr and all stats
        // recomputed, so the new lines count before the views redraw.
        slot.Save();

        DataHandler.SetAwakenStats(BuffMgr.Instance);
        BuffMgr.Instance.CalcAllStat();

        if (awakenItems != null)
        {
            foreach (AwakenItem item in awakenItems)
            {
                if (item.GetIsUnlock())
                    item.RefreshView();
            }
        }
        SoundMgr.PlaySfx(SoundName.BtnPress);
        return result;
    }

    #endregion
}

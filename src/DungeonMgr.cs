/*
 * Runs the dungeon entry window and the state of a dungeon run. The open tab sets the kind, and
 * entering reads the saved level for that kind, counts a try and starts the battle. Clearing
 * fetches the reward for the level just played and raises the saved level, and leaving sends the
 * battle back to the normal stage. The kind and level live on the single instance that Awake
 * registers, and the static methods read them from it, so Awake must run before any of them.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

/// <summary>
/// BattleMgr reads the kind and level entered.
/// </summary>
public class DungeonMgr : MonoBehaviour
{
    public enum DungeonKind
    {
        GoldDG,
        EnhanceStoneDG,
        PetDG,
        AwakenStoneDG,
        AwakenDG,
        GuardianDG,
        relicDG
    }

    private static DungeonMgr curMgr;

    [SerializeField] Canvas canvasUi;
    [SerializeField] GameObject goBtnDungeonOut;
    [SerializeField] GameObject[] goTabs;
    TextMeshProUGUI txtLevel;

    DungeonKind dungeonKind = DungeonKind.GoldDG;
    int iLevel = 1;

    void Awake()
    {
        curMgr = this;
        txtLevel = canvasUi.transform.Find("txtLevel").GetComponent<TextMeshProUGUI>();
        goBtnDungeonOut.SetActive(false);
        canvasUi.enabled = false;
    }

    /// <summary>
    /// DgStone, DgAwaken and DgPet open their own tabs; every other type, DgGold included, opens
    /// the gold tab.
    /// </summary>
    public static void SMoveDungeon(eEventMoveType type)
    {
        if (curMgr == null)
            return;
        switch (type)
        {
            case eEventMoveType.DgStone: curMgr.OpenDungeon((int)DungeonKind.EnhanceStoneDG); break;
            case eEventMoveType.DgAwaken: curMgr.OpenDungeon((int)DungeonKind.AwakenStoneDG); break;
            case eEventMoveType.DgPet: curMgr.OpenDungeon((int)DungeonKind.PetDG); break;
            default: curMgr.OpenDungeon((int)DungeonKind.GoldDG); break;
        }
    }

    /// <summary>
    /// Tabs are the dungeon kinds in their order.
    /// </summary>
    public void OpenDungeon(int itab)
    {
        dungeonKind = (DungeonKind)itab;
        for (int i = 0; i < goTabs.Length; i++)
            goTabs[i].SetActive(i == itab);
        // The level shown is the saved one, or 1 when the kind has no record yet.
        txtLevel.text = FormatString.TextInt(GetPlayLevel(dungeonKind));
        canvasUi.enabled = true;
    }

    public void CloseDungeon()
    {
        canvasUi.enabled = false;
    }

    static int GetPlayLevel(DungeonKind kind)
    {
        nPlayDungeon dungeon = DataHandler.GetPlayDungeon(kind);
        return dungeon == null ? 1 : dungeon.lv;
    }

    public void BtnEnter()
    {
        // The level is read again here rather than reused from what OpenDungeon showed, so
        // SClearDungeon rewards the level actually entered.
        iLevel = GetPlayLevel(dungeonKind);
        DataHandler.AddDungeonTry(dungeonKind);
        canvasUi.enabled = false;
        MissionMgr.SCloseMission();
        BattleMgr.SetBattleTypeDungeon((int)dungeonKind);
        BattleMgr.DungeonStart(iLevel);
    }

    /// <summary>
    /// Not while the battle moves to the next level.
    /// </summary>
    public void BtnDungeonOut()
    {
        if (BattleMgr.doNotInterupt)
            return;
        OnOffBtnDungeonOut(false);
        int stage = DataHandler.PlayData.curStage;
        // curStage is split by 100: 101 gives area 1, stage 1, and 1234 gives area 12, stage 34.
        BattleMgr.SGoToStage(stage / 100, stage % 100);
        BattleMgr.ChangeBattleTypeNormal();
        MissionMgr.SOpenMission();
    }

    public static void SClearDungeon()
    {
        // The reward is looked up before iLevel moves, so it matches the level just cleared.
        nReward[] rewards = DataHandler.GetDungeonReward(curMgr.dungeonKind, curMgr.iLevel);
        // The next level is capped at the number of difficulty rows: with 10 rows, clearing 9
        // gives 10, and clearing 10 stays at 10.
        curMgr.iLevel = Mathf.Min(curMgr.iLevel + 1, DataHandler.GetDungeonTypeInfo(curMgr.dungeonKind).diffs.Length);
        nPlayDungeon dungeon = DataHandler.GetPlayDungeon(curMgr.dungeonKind);
        if (dungeon != null)
        {
            dungeon.totalClear++;
            // Max keeps a replay of a lower level from lowering the saved level.
            dungeon.lv = Mathf.Max(dungeon.lv, curMgr.iLevel);
        }
        BattleMgr.SettingDungeonClearReward(rewards);
        BattleMgr.GetClearDungeonReward(rewards);
    }

    public static int GetDungeonBg()
    {
        return DataHandler.GetDungeonTypeInfo(curMgr.dungeonKind).bgId;
    }

    public static DungeonKind GetDungeonKind()
    {
        return curMgr.dungeonKind;
    }

    public static int GetDungeonLevel()
    {
        return curMgr.iLevel;
    }

    public static void OnOffBtnDungeonOut(bool bon)
    {
        if (curMgr != null)
            curMgr.goBtnDungeonOut.SetActive(bon);
    }
}

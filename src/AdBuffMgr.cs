/*
 * Runs the timed ad buffs, pairing each adTimer slot of the play buff with the stat at the same
 * index of EFC_Buffs. Start puts back the buffs whose timers still run, SUpdateOneSec counts each
 * timer down a second and turns its buff off as it runs out, and each pass refreshes the window's
 * timer texts. The static calls do nothing before an instance wakes.
 */
using UnityEngine;
using TMPro;
using IVDataFormat;

public class AdBuffMgr : MonoBehaviour
{
    private static AdBuffMgr curMgr;

    /// <summary>
    /// The stat of each timer, by eBattleBuffKind.
    /// </summary>
    static readonly eEffectType[] EFC_Buffs = { eEffectType.AtkBuff, eEffectType.ExpDropRate, eEffectType.GoldDropRate };

    [SerializeField] Canvas canvasUi;
    TextMeshProUGUI[] txtTimers = new TextMeshProUGUI[EFC_Buffs.Length];

    void Awake()
    {
        curMgr = this;
        for (int i = 0; i < EFC_Buffs.Length; i++)
            txtTimers[i] = canvasUi.transform.Find("txtTimer" + i).GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
    }

    /// <summary>
    /// BuffMgr keeps no ad buff across a restart, so the buffs whose timers still run go on again
    /// at their level's value.
    /// </summary>
    void Start()
    {
        nPlayBuff buff = DataHandler.GetPlayBuff();
        for (int i = 0; i < EFC_Buffs.Length; i++)
        {
            dAdBuff row = DataHandler.GetAdBuff(i);
            if (buff.adTimer[i] <= 0 || row == null)
                continue;
            int lv = i == (int)eBattleBuffKind.ATK ? buff.atkLv : (i == (int)eBattleBuffKind.EXP ? buff.expLv : buff.goldLv);
            // ATK and EXP slots use their own level and any other slot uses the gold level; level
            // 3 with value 100 and valueInc 20 gives 140, and level 1 or less gives value alone.
            BuffMgr.Instance.OnAdBuff(EFC_Buffs[i], row.value + row.valueInc * System.Math.Max(lv - 1, 0), true);
        }
        RefreshTimers();
    }

    public static void SUpdateOneSec()
    {
        if (curMgr != null)
            curMgr.UpdateOneSec();
    }

    void UpdateOneSec()
    {
        nPlayBuff buff = DataHandler.GetPlayBuff();
        for (int i = 0; i < EFC_Buffs.Length; i++)
        {
            if (buff.adTimer[i] <= 0)
                continue;
            buff.adTimer[i] -= 1f;
            if (buff.adTimer[i] <= 0)
            {
                // A timer left below zero is set to 0, and the buff goes off only on the tick that
                // ends it.
                buff.adTimer[i] = 0;
                BuffMgr.Instance.OffAdBuff(EFC_Buffs[i], true);
            }
        }
        RefreshTimers();
    }

    void RefreshTimers()
    {
        nPlayBuff buff = DataHandler.GetPlayBuff();
        for (int i = 0; i < EFC_Buffs.Length; i++)
            txtTimers[i].text = FormatString.TextTimeSec((int)buff.adTimer[i]);
    }

    public static void SMoveAdbuff()
    {
        if (curMgr != null)
            curMgr.MoveAdbuff();
    }

    void MoveAdbuff()
    {
        RefreshTimers();
        canvasUi.enabled = true;
    }

    public void CloseAdbuff()
    {
        canvasUi.enabled = false;
    }
}

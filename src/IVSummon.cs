/*
 * Summoned creature that can only be bound to a BattleMgr and forced off the field, hidden with
 * its debuffs cleared.
 */
using UnityEngine;

public class IVSummon : CreatureBase
{
    public void SetInit(BattleMgr mgr)
    {
        battleMgr = mgr;
        ForceUnSummon();
    }

    public void ForceUnSummon()
    {
        bSummon = false;
        ResetDebuff();
        gameObject.SetActive(false);
    }
}

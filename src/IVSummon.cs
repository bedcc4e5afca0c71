using UnityEngine;

/// <summary>
/// A creature a skill brings onto the field for its side. It starts hidden, and transitions take
/// it off the field at once.
/// </summary>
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

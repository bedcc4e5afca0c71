using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// A debuff set before the cast goes onto everything hit. Ranges are on the 1,000,000 scale, like
/// the characters' (6,000,000 is 6 world units).
/// </summary>
public class IVSkill : MonoBehaviour
{
    private const float F_Scale = 1000000f;

    [SerializeField]
    private int iRange = 6000 * 1000;
    [SerializeField]
    private int iArea = 3000 * 1000;
    [SerializeField]
    private float fHitDelay = 0.3f;

    private BattleMgr battleMgr;
    private int iSkillId;
    private bool bFriendly;
    private float fCrtDam;
    private int iCrtRate;
    private BigInteger biDmg;
    private Transform trfTarget;
    private int iTarget;
    private BigInteger biDebuffDam;
    private float fDebuffTime;
    private bool bCasting;
    private List<CreatureBase> listHits = new List<CreatureBase>();

    public void Init(BattleMgr mgr)
    {
        battleMgr = mgr;
        iSkillId = mgr.GetSkillId(this);
        bCasting = false;
        gameObject.SetActive(false);
    }

    public int GetRange()
    {
        return iRange;
    }

    public void SetDebuff(BigInteger dampersec, float ftime)
    {
        biDebuffDam = dampersec;
        fDebuffTime = ftime;
    }

    /// <summary>
    /// itarget is the target's index in the monster pool, or -1 for the foe character; the effect
    /// faces the caster's way.
    /// </summary>
    public void StartSkill(bool bfriendly, float crtdam, int crtrate, BigInteger dmg, Transform trfuse, Transform trftarget, int itarget, bool bisfront)
    {
        StopSkill();
        bFriendly = bfriendly;
        fCrtDam = crtdam;
        iCrtRate = crtrate;
        biDmg = dmg;
        trfTarget = trftarget;
        iTarget = itarget;
        transform.position = trftarget.position;
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (bisfront ? 1f : -1f);
        transform.localScale = scale;
        gameObject.SetActive(true);
        bCasting = true;
        battleMgr.SkillFade(true, false);
        Invoke("HitSkill", fHitDelay);
    }

    private void HitSkill()
    {
        if (!bCasting)
            return;
        // A cast caught by a pause (a transition) lands nowhere.
        if (!CreatureBase.GetBattlePause())
        {
            battleMgr.GetTargetsInRange(bFriendly, trfTarget.position, iArea / F_Scale, listHits);
            CreatureBase main = battleMgr.GetFoe(bFriendly, iTarget);
            if (main != null && main.IsAlive() && !listHits.Contains(main))
                listHits.Add(main);
            for (int i = 0; i < listHits.Count; i++)
            {
                bool bcrt;
                BigInteger dmg = CreatureBase.CalcCritical(biDmg, fCrtDam, iCrtRate, out bcrt);
                if (fDebuffTime > 0f)
                    listHits[i].SetDebuff(biDebuffDam, fDebuffTime);
                listHits[i].Damage(dmg, bcrt);
                if (bFriendly)
                    BattleMgr.SSetTotalDamage(dmg, iSkillId);
            }
        }
        fDebuffTime = 0f;
        StopSkill();
    }

    /// <summary>
    /// Takes the effect off the field; a hit still pending does not land.
    /// </summary>
    public void StopSkill()
    {
        CancelInvoke("HitSkill");
        if (bCasting)
        {
            bCasting = false;
            battleMgr.SkillFade(false, false);
        }
        gameObject.SetActive(false);
    }
}

using System.Numerics;
using Spine.Unity;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Ranges, moves, attack speeds and critical values come on the 1,000,000 scale (a range of
/// 6,000,000 is 6 world units, a move of 1,000,000 is 100%). Depth follows height: z = y * 2.
/// </summary>
public class CreatureBase : MonoBehaviour
{
    public enum eCreatureClass
    {
        character,
        charEnemy,
        normal,
        elite,
        boss,
        bigboss
    }

    protected const float F_Scale = 1000000f;
    /// <summary>A character's move in world units per second at 100%.</summary>
    protected const float F_CharMove = 5f;
    /// <summary>Seconds between a character's normal attacks at 100% speed.</summary>
    protected const float F_CharAtkTime = 1f;
    protected const float F_MonAtkTime = 1.5f;
    /// <summary>
    /// Pets and the guardian walk after their character at this speed; farther than F_FollowJump,
    /// they are put at their place at once.
    /// </summary>
    protected const float F_FollowSpeed = 8f;
    protected const float F_FollowJump = 10f;

    /// <summary>
    /// The battle starts paused; the start sequences lift the pause once everything is summoned.
    /// </summary>
    static bool bBattlePause = true;

    [SerializeField]
    protected SkeletonAnimation skAnim;

    protected BattleMgr battleMgr;
    protected HpBar hpBar;
    protected eCreatureClass creatureClass;
    protected int iIndex;
    protected bool bFriendly;
    protected bool bSummon;
    protected bool bFront = true;

    protected BigInteger biAtk;
    protected BigInteger biHp;
    protected BigInteger biHpMax;
    protected float fCrtDam;
    protected int iCrtRate;
    protected float fMove;
    protected float fAtkTime;
    protected float fRange;
    protected float fAtkTick;

    BigInteger biDebuffDam;
    float fDebuffTime;
    float fDebuffTick;

    public static bool GetBattlePause()
    {
        return bBattlePause;
    }

    public static void SetBattlePause(bool bpause)
    {
        bBattlePause = bpause;
    }

    /// <summary>
    /// The rate comes as BuffMgr keeps it, 1,000,000 over the chance (out of 1,000,000), so 0 or
    /// 1,000,000 never crits; a crit adds crtdam (out of 1,000,000) of the damage. For example, rate
    /// 1,200,000 crits one hit in five, and 100 damage with crtdam 500,000 crits for 150.
    /// </summary>
    public static BigInteger CalcCritical(BigInteger dmg, float crtdam, int crtrate, out bool bcrt)
    {
        bcrt = Random.Range(0, (int)F_Scale) < crtrate - (int)F_Scale;
        if (bcrt)
            dmg += dmg * new BigInteger(crtdam) / new BigInteger(F_Scale);
        return dmg;
    }

    public void Init()
    {
        bSummon = false;
        biHp = 0;
        ResetDebuff();
        if (skAnim != null)
            skAnim.Initialize(false);
    }

    public void SetComponent(BattleMgr mgr, HpBar hpbar)
    {
        battleMgr = mgr;
        hpBar = hpbar;
    }

    public void SetClassIndex(eCreatureClass cls, int idx)
    {
        creatureClass = cls;
        iIndex = idx;
    }

    public eCreatureClass GetClass()
    {
        return creatureClass;
    }

    public int GetIndex()
    {
        return iIndex;
    }

    public bool IsAlive()
    {
        return bSummon && biHp > 0 && gameObject.activeInHierarchy;
    }

    public float GetHpRate()
    {
        if (biHpMax <= 0)
            return 0f;
        return (float)(biHp * IVDataFormat.dConst.RateMaxBi / biHpMax) / F_Scale;
    }

    public void ResetDebuff()
    {
        biDebuffDam = 0;
        fDebuffTime = 0f;
        fDebuffTick = 0f;
    }

    /// <summary>
    /// Damage every second for ftime seconds; a new debuff replaces the old one.
    /// </summary>
    public void SetDebuff(BigInteger dampersec, float ftime)
    {
        biDebuffDam = dampersec;
        fDebuffTime = ftime;
        fDebuffTick = 0f;
    }

    public virtual void Damage(BigInteger dmg, bool bcrt)
    {
        if (!IsAlive())
            return;
        biHp -= dmg;
        if (biHp < 0)
            biHp = 0;
        if (hpBar != null)
            hpBar.ShowHpBar(GetHpRate());
        battleMgr.ShowDamage(this, dmg, bcrt);
        if (biHp <= 0)
            Die();
    }

    protected virtual void Die()
    {
        bSummon = false;
        PlayAnim("die", false);
    }

    protected void PlayAnim(string stranim, bool bloop)
    {
        if (skAnim == null || skAnim.AnimationState == null)
            return;
        Spine.TrackEntry cur = skAnim.AnimationState.GetCurrent(0);
        if (cur != null && cur.Loop && bloop && cur.Animation.Name == stranim)
            return;
        skAnim.AnimationState.SetAnimation(0, stranim, bloop);
    }

    protected void FaceTo(Vector3 dir)
    {
        if (Mathf.Abs(dir.x) < 0.01f)
            return;
        bFront = dir.x > 0f;
        ApplyFront();
    }

    protected void ApplyFront()
    {
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (bFront ? 1f : -1f);
        transform.localScale = scale;
    }

    protected void SetPosition(Vector3 pos)
    {
        pos.z = pos.y * 2f;
        transform.position = pos;
    }

    protected float GetDistance(Transform trftarget)
    {
        return Vector2.Distance(transform.position, trftarget.position);
    }

    protected void MoveTowards(Vector3 target, float fspeed)
    {
        Vector3 cur = transform.position;
        cur.z = 0f;
        target.z = 0f;
        FaceTo(target - cur);
        SetPosition(Vector3.MoveTowards(cur, target, fspeed * Time.deltaTime));
    }

    /// <summary>
    /// Hits every fAtkTime seconds, the first hit as soon as the target is in range. The player's
    /// character's hits go to the damage meter, which counts them in test mode.
    /// </summary>
    protected bool UpdateAttack(CreatureBase target)
    {
        if (GetDistance(target.transform) > fRange)
        {
            fAtkTick = fAtkTime;
            MoveTowards(target.transform.position, fMove);
            PlayAnim("run", true);
            return false;
        }
        FaceTo(target.transform.position - transform.position);
        if (fAtkTime <= 0f)
            return false;
        fAtkTick += Time.deltaTime;
        if (fAtkTick < fAtkTime)
            return false;
        fAtkTick -= fAtkTime;
        PlayAnim("attack", false);
        bool bcrt;
        BigInteger dmg = CalcCritical(biAtk, fCrtDam, iCrtRate, out bcrt);
        target.Damage(dmg, bcrt);
        if (creatureClass == eCreatureClass.character)
            BattleMgr.SSetNormalDamage(dmg);
        return true;
    }

    /// <summary>
    /// A follower's place by its character: fx to the side it stands on (in front of the
    /// character's facing, or behind), fy up or down.
    /// </summary>
    protected Vector3 GetFollowPlace(IVCharacter owner, bool bfrontside, float fx, float fy)
    {
        float fdir = (owner.GetisFront() ? 1f : -1f) * (bfrontside ? 1f : -1f);
        Vector3 pos = owner.transform.position;
        return new Vector3(pos.x + fdir * fx, pos.y + fy, 0f);
    }

    protected void UpdateFollow(IVCharacter owner, Vector3 place)
    {
        if (Vector2.Distance(transform.position, place) > F_FollowJump)
        {
            SetPosition(place);
            return;
        }
        if (Vector2.Distance(transform.position, place) < 0.05f)
        {
            bFront = owner.GetisFront();
            ApplyFront();
            PlayAnim("idle", true);
            return;
        }
        MoveTowards(place, F_FollowSpeed);
        PlayAnim("run", true);
    }

    protected void UpdateDebuff()
    {
        if (fDebuffTime <= 0f)
            return;
        fDebuffTime -= Time.deltaTime;
        fDebuffTick += Time.deltaTime;
        if (fDebuffTick >= 1f)
        {
            fDebuffTick -= 1f;
            Damage(biDebuffDam, false);
        }
    }
}

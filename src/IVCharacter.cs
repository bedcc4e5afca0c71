/*
 * A battle creature moved by the joystick or by its own loop. Each frame it ticks debuffs and
 * healing. Unless it was moved by hand, it then asks the battle for a target, tries the first
 * queued skill, and otherwise attacks, spreading hits over extra foes when allowed. Summon
 * restores full HP, Unsummon clears the skill queue and debuffs, and damage, PvP tallies and death
 * are reported to the battle.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// The player's character, or the enemy character in PvP.
/// </summary>
public class IVCharacter : CreatureBase
{
    /// <summary>
    /// Skill ids waiting to be cast, oldest first, with no duplicates.
    /// </summary>
    private List<int> listSkillAvail = new List<int>();
    private bool bHeal = true;
    private bool bShowHpBar = true;
    private int iTargetCnt = 1;
    private float fHealTick;
    private int iMoveFrame = -1;
    private List<CreatureBase> listTargets = new List<CreatureBase>();

    private Texture2D tx2dCloth;
    private Spine.Skin skinWeapon;
    private Color clrHair = Color.white;
    private Color clrTop = Color.white;
    private Color clrEye = Color.white;

    public void SetFriendly(bool bfriendly)
    {
        bFriendly = bfriendly;
    }

    /// <summary>
    /// Stage and dungeon pass the first seven values; PvP also turns off the heal per second and
    /// the HP bar over the head (its HP shows on the PvP sliders) and hits one foe at a time.
    /// </summary>
    public void SetStatus(BigInteger atk, BigInteger hp, float crtdam, int crtrate, float mov, float spd, float range, bool bheal = true, bool bhpbar = true, int itargetcnt = 1)
    {
        biAtk = atk;
        biHpMax = hp;
        biHp = hp;
        fCrtDam = crtdam;
        iCrtRate = crtrate;
        fMove = F_CharMove * mov / F_Scale;
        // A higher speed gives a shorter time between attacks; a speed of 0 or less gives 0
        // instead of dividing by zero.
        fAtkTime = spd > 0f ? F_CharAtkTime * F_Scale / spd : 0f;
        fRange = range / F_Scale;
        bHeal = bheal;
        bShowHpBar = bhpbar;
        iTargetCnt = itargetcnt;
        // The attack and heal timers start over with each new status.
        fAtkTick = fAtkTime;
        fHealTick = 0f;
    }

    public void Summon()
    {
        biHp = biHpMax;
        bSummon = true;
        fAtkTick = fAtkTime;
        gameObject.SetActive(true);
        PlayAnim("idle", true);
    }

    public void Summon(Vector3 pos)
    {
        SetPosition(pos);
        Summon();
    }

    public void Summon(Vector3 pos, bool bfront)
    {
        bFront = bfront;
        // The Summon overloads chain: facing, then position, then full HP and activation.
        ApplyFront();
        Summon(pos);
    }

    public void Unsummon()
    {
        bSummon = false;
        ClearSkillAvail();
        ResetDebuff();
        if (hpBar != null)
            hpBar.HideHpBar();
        gameObject.SetActive(false);
    }

    public void AddSkillAvail(int id)
    {
        if (id < 0 || listSkillAvail.Contains(id))
            return;
        listSkillAvail.Add(id);
    }

    public void ClearSkillAvail()
    {
        listSkillAvail.Clear();
    }

    public bool GetisFront()
    {
        return bFront;
    }

    public void MoveToDir(Vector2 dir)
    {
        if (!IsAlive() || GetBattlePause())
            return;
        // Marks the frame so that Update leaves the automatic walk and attack alone.
        iMoveFrame = Time.frameCount;
        Vector3 pos = transform.position + (Vector3)(dir * fMove * Time.deltaTime);
        BoxCollider colbg = BattleMgr.SGetBgSize();
        Vector3 center = colbg.transform.position + colbg.center;
        // Clamped to the background collider's box: with its center x at 0 and size x 10, x stays
        // within -5 to 5.
        pos.x = Mathf.Clamp(pos.x, center.x - colbg.size.x / 2f, center.x + colbg.size.x / 2f);
        pos.y = Mathf.Clamp(pos.y, center.y - colbg.size.y / 2f, center.y + colbg.size.y / 2f);
        FaceTo(dir);
        SetPosition(pos);
        PlayAnim("run", true);
    }

    private void Update()
    {
        if (!IsAlive() || GetBattlePause())
            return;
        UpdateDebuff();
        UpdateHeal();
        // The joystick moved it this frame or the last, so it does not walk on its own.
        if (iMoveFrame >= Time.frameCount - 1)
            return;

        CreatureBase target = battleMgr.GetTarget(bFriendly, transform.position);
        if (target == null)
        {
            PlayAnim("idle", true);
            return;
        }
        // A cast skill uses up the frame, so no normal attack is tried with it.
        if (UseSkill(target))
            return;
        if (UpdateAttack(target))
        {
            // The rest of the hit goes to the next foes within range of the first one.
            if (iTargetCnt > 1)
                HitMore(target);
            battleMgr.PlayNormalAttack();
        }
    }

    /// <summary>
    /// A skill the battle refuses leaves the queue.
    /// </summary>
    private bool UseSkill(CreatureBase target)
    {
        if (listSkillAvail.Count == 0)
            return false;
        int key = listSkillAvail[0];
        // A skill always reaches at least as far as the normal attack.
        float frange = Mathf.Max(fRange, BattleMgr.SGetSkillRange(key) / F_Scale);
        if (GetDistance(target.transform) > frange)
            return false;
        // Only IVMonster targets are passed by index; any other target sends -1.
        int itarget = target is IVMonster ? target.GetIndex() : -1;
        int res = battleMgr.UseSkill(bFriendly, key, transform, itarget, target.transform, fCrtDam, iCrtRate, biAtk);
        // 0 keeps the skill queued to try later. A negative result drops it and lets the normal
        // attack run. A positive result drops it and plays the cast.
        if (res == 0)
            return false;
        listSkillAvail.Remove(key);
        if (res < 0)
            return false;
        PlayAnim("skill", false);
        return true;
    }

    private void HitMore(CreatureBase first)
    {
        // Range is measured around the first foe, not around this character.
        battleMgr.GetTargetsInRange(bFriendly, first.transform.position, fRange, listTargets);
        // Starts at 1 for the first foe, so itargetcnt 3 adds at most two more hits.
        int cnt = 1;
        for (int i = 0; i < listTargets.Count && cnt < iTargetCnt; i++)
        {
            if (listTargets[i] == first)
                continue;
            bool bcrt;
            // Each extra hit rolls its own critical.
            BigInteger dmg = CalcCritical(biAtk, fCrtDam, iCrtRate, out bcrt);
            listTargets[i].Damage(dmg, bcrt);
            cnt++;
        }
    }

    /// <summary>
    /// BuffMgr's heal per second is a share of the max HP out of 1,000,000.
    /// </summary>
    private void UpdateHeal()
    {
        if (!bHeal)
            return;
        fHealTick += Time.deltaTime;
        if (fHealTick < 1f)
            return;
        // The surplus over one second carries over: a tick at 1.3 seconds leaves 0.3.
        fHealTick -= 1f;
        // The heal is max HP times the BuffMgr value, divided by F_Scale in BigInteger, so any
        // remainder is dropped.
        BigInteger heal = biHpMax * new BigInteger(BuffMgr.Instance.GetHpHealPerSec()) / new BigInteger(F_Scale);
        // Nothing happens, and the bar is not shown, when the heal rounds to 0 or HP is already
        // full.
        if (heal <= 0 || biHp >= biHpMax)
            return;
        biHp = BigInteger.Min(biHpMax, biHp + heal);
        if (bShowHpBar && hpBar != null)
            hpBar.ShowHpBar(GetHpRate());
    }

    public override void Damage(BigInteger dmg, bool bcrt)
    {
        if (!IsAlive())
            return;
        biHp -= dmg;
        if (biHp < 0)
            biHp = 0;
        if (bShowHpBar && hpBar != null)
            hpBar.ShowHpBar(GetHpRate());
        battleMgr.ShowDamage(this, dmg, bcrt);
        // Every hit is reported to the PvP tally with this side and the new HP rate.
        battleMgr.AddPvpDamage(bFriendly, dmg, GetHpRate());
        if (biHp <= 0)
            Die();
    }

    protected override void Die()
    {
        base.Die();
        ClearSkillAvail();
        battleMgr.CharDie(bFriendly);
    }

    #region costume

    public Spine.Skeleton GetSkeleton()
    {
        return skAnim.Skeleton;
    }

    public void InitColor()
    {
        clrHair = Color.white;
        clrTop = Color.white;
        clrEye = Color.white;
    }

    public void SetHairColor(Color clr)
    {
        clrHair = clr;
    }

    public void SetTopColor(Color clr)
    {
        clrTop = clr;
    }

    public void SetEyeColor(Color clr)
    {
        clrEye = clr;
    }

    public void SetCostume(Texture2D tx2d)
    {
        tx2dCloth = tx2d;
    }

    public void SetWeapon(Spine.Skin skin)
    {
        // The skin is kept even when no skeleton exists yet, so GetCosInfo still reports it.
        skinWeapon = skin;
        Spine.Skeleton skeleton = skAnim.Skeleton;
        if (skeleton != null)
            skeleton.SetSkin(skin);
    }

    public string GetCosInfo()
    {
        // Joins the cloth texture name, the weapon skin name and the three colors with slashes,
        // writing null for a missing texture or skin.
        return FormatString.CombineAllString(tx2dCloth == null ? "null" : tx2dCloth.name, "/", skinWeapon == null ? "null" : skinWeapon.Name,
            "/", clrHair.ToString(), "/", clrTop.ToString(), "/", clrEye.ToString());
    }

    #endregion
}

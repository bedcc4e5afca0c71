/*
 * Enemy creature reused between spawns. Summon resets its stats, debuffs, facing and skin for the
 * given group and shows it. Update runs debuffs, then attacks whatever target BattleMgr gives for
 * its position, or idles when there is none. Die and Unsummon both hide it and its hp bar, and
 * only Die reports the death to BattleMgr.
 */
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class IVMonster : CreatureBase
{
    private int iGroup;

    public void Summon(int group, Vector3 pos, BigInteger atk, BigInteger hp, float speed, float range)
    {
        iGroup = group;
        biAtk = atk;
        biHpMax = hp;
        biHp = hp;
        fMove = speed;
        // The given range is stored divided by F_Scale, so callers pass it in the larger unit.
        fRange = range / F_Scale;
        fAtkTime = F_MonAtkTime;
        // Zeroing the tick means a reused monster starts its attack timing over instead of
        // carrying it from its last spawn.
        fAtkTick = 0f;
        bFriendly = false;
        ResetDebuff();
        bFront = false;
        ApplyFront();
        SetPosition(pos);
        gameObject.SetActive(true);
        if (skAnim != null && skAnim.Skeleton != null)
            skAnim.Skeleton.SetSkin(FormatString.CombineAllString("mon", iGroup.ToString()));
        bSummon = true;
        PlayAnim("idle", true);
    }

    public void Unsummon()
    {
        bSummon = false;
        ResetDebuff();
        if (hpBar != null)
            hpBar.HideHpBar();
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!IsAlive() || GetBattlePause())
            return;
        UpdateDebuff();
        // Debuffs can deal the killing damage, so life is checked again before a target is looked
        // up.
        if (!IsAlive())
            return;
        CreatureBase target = battleMgr.GetTarget(false, transform.position);
        if (target == null)
        {
            PlayAnim("idle", true);
            return;
        }
        UpdateAttack(target);
    }

    protected override void Die()
    {
        base.Die();
        if (hpBar != null)
            hpBar.HideHpBar();
        gameObject.SetActive(false);
        battleMgr.MonsterDie(this);
    }
}

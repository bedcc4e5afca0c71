/*
 * Companion creature that stands next to its owner character in battle. SetGuardian records that a
 * guardian is owned, picks its skin by level and summons it if the owner is alive. Summon shows it
 * at its place beside the owner, and Update then keeps it following that place each frame while
 * summoned and the battle runs. The side it takes is held in bFrontSide: SetFront moves it there
 * at once, while ChangeFront only changes the place Update follows toward.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class IVGuardian : CreatureBase
{
    private const float F_GuardianGapX = 2.5f;

    /// <summary>
    /// Set only in SetGuardian, so Summon does nothing until a guardian has been given a level.
    /// </summary>
    private bool bHave;
    private bool bFrontSide;
    private IVCharacter ivOwner;

    /// <summary>
    /// Off the field at once; once set, the guardian comes back with the next Summon.
    /// </summary>
    public void OffGuardian()
    {
        bSummon = false;
        gameObject.SetActive(false);
    }

    public void SetGuardian(int lv)
    {
        bHave = true;
        if (skAnim != null && skAnim.Skeleton != null)
            skAnim.Skeleton.SetSkin(FormatString.CombineAllString("guardian", lv.ToString()));
        int islot;
        ivOwner = BattleMgr.SGetOwner(this, out islot);
        if (ivOwner != null && ivOwner.IsAlive())
            Summon();
    }

    public void Summon()
    {
        if (!bHave)
            return;
        int islot;
        // The owner is looked up again on every summon and the slot output is ignored; with no
        // owner the guardian stays hidden and unsummoned.
        ivOwner = BattleMgr.SGetOwner(this, out islot);
        if (ivOwner == null)
            return;
        bSummon = true;
        gameObject.SetActive(true);
        SetPosition(GetPlace());
        PlayAnim("idle", true);
    }

    public void Unsummon()
    {
        bSummon = false;
        PlayAnim("unsummon", false);
        gameObject.SetActive(false);
    }

    public void SetFront(bool bfront)
    {
        bFrontSide = bfront;
        // The snap only happens while summoned with a known owner; otherwise the side is just
        // stored for the next Summon.
        if (bSummon && ivOwner != null)
            SetPosition(GetPlace());
    }

    /// <summary>
    /// Unlike SetFront, the guardian walks over to the other side.
    /// </summary>
    public void ChangeFront(bool bfront)
    {
        bFrontSide = bfront;
    }

    private Vector3 GetPlace()
    {
        return GetFollowPlace(ivOwner, bFrontSide, F_GuardianGapX, 0f);
    }

    private void Update()
    {
        if (!bSummon || GetBattlePause())
            return;
        UpdateFollow(ivOwner, GetPlace());
    }
}

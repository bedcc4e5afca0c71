using UnityEngine;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Pet slots stand in columns of three.
/// </summary>
public class IVPet : CreatureBase
{
    private const float F_PetGapX = 1.5f;
    private const float F_PetGapY = 1.2f;

    private int iPetId = -1;
    private bool bFrontSide;
    private IVCharacter ivOwner;
    private int iSlot;

    /// <summary>
    /// Off the field at once; the pet set comes back with the next Summon.
    /// </summary>
    public void OffPet()
    {
        bSummon = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// idx -1 empties the slot. A pet set while its character is on the field comes out at once.
    /// </summary>
    public void SetPet(int idx)
    {
        iPetId = idx;
        if (idx < 0)
        {
            Unsummon();
            return;
        }
        if (skAnim != null && skAnim.Skeleton != null)
            skAnim.Skeleton.SetSkin(FormatString.CombineAllString("pet", idx.ToString()));
        ivOwner = BattleMgr.SGetOwner(this, out iSlot);
        if (ivOwner != null && ivOwner.IsAlive())
            Summon();
    }

    public void Summon()
    {
        if (iPetId < 0)
            return;
        ivOwner = BattleMgr.SGetOwner(this, out iSlot);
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
        if (bSummon && ivOwner != null)
            SetPosition(GetPlace());
    }

    /// <summary>
    /// Unlike SetFront, the pet walks over to the other side.
    /// </summary>
    public void ChangeFront(bool bfront)
    {
        bFrontSide = bfront;
    }

    private Vector3 GetPlace()
    {
        return GetFollowPlace(ivOwner, bFrontSide, F_PetGapX * (1 + iSlot / 3), F_PetGapY * (iSlot % 3 - 1));
    }

    private void Update()
    {
        if (!bSummon || GetBattlePause())
            return;
        UpdateFollow(ivOwner, GetPlace());
    }
}

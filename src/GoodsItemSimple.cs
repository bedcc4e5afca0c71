/*
 * Fills a reusable goods tile from an item type and code. The icon comes from AddressableMgr, and
 * a switch on the type picks the background sprite and color, which overlays show (spirit mark,
 * rarity badge, stars, rarity label) and what they read. Init finds the child images once and
 * saves the prefab's default sprites. SetGoods and ReleaseData both call Init lazily while the
 * icon image is unset, so either one can be the first call. Each SetGoods restores the default
 * sprites first, the chosen branch then overwrites only what that type uses, and a pvp flag
 * finally clears the background color.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Numerics = System.Numerics;

using IVDataFormat;

public class GoodsItemSimple : GoodsItem
{

    // The prefab's own sprites, put back before each fill: only some types set their own, and a
    // reused tile must not keep the last item's.
    Sprite sprBg;
    Sprite sprRarity;
    Sprite sprRarityLatter;
    Sprite sprRarityBg;

    /// <summary>
    /// Children are found by exact name; if a name is missing, Find returns null and the
    /// GetComponent call on it throws. GetComponentsInChildren also returns an Image on the stars
    /// object itself if it has one, and the star loops below count every entry returned.
    /// </summary>
    protected override void Init()
    {

        imgBg = GetComponent<Image>();
        imgIcon = transform.Find("icon").
            GetComponent<Image>();
        imgSpirit = transform.Find("spirit")
            .GetComponent<Image>();
        imgRarity = transform.Find("rarity")
            .GetComponent<Image>();
        imgStars = transform.Find("stars")
            .GetComponentsInChildren<Image>();
        txtRarity = transform.Find("txtRarity").
            GetComponent<TextMeshProUGUI>();
        sprBg = imgBg.sprite;
        sprRarity = imgRarity.sprite;
        // imgRarityLatter and imgRarityBg are not looked up here and may be null, so their
        // defaults are saved only when present, and each later use checks for null the same way.
        sprRarityLatter = imgRarityLatter != null ? imgRarityLatter.sprite : null;
        sprRarityBg = imgRarityBg != null ? imgRarityBg.sprite : null;

    }

    public override void ReleaseData()
    {
        // Lazy init covers a tile that is released before it is ever filled. Only the icon sprite
        // is cleared below; the overlays keep whatever state the last SetGoods left until the next
        // fill.
        if (imgIcon == null)
            Init();

        //imgBg => item 프리팹 아이템 베이스에 상자 이미지 같은거 달려있어서 지우지 않는것


        imgIcon.sprite = null;

    }

    public override void SetGoods(int itype, int icode, Numerics.BigInteger icount, bool bpvp = false)
    {

        if (imgIcon == null)
            Init();
        // Pet, Skill, Spell, Chest, costume and pet-exp tiles only recolor the background, so they
        // show the sprite reset here.
        imgBg.sprite = sprBg;
        imgRarity.sprite = sprRarity;
        if (imgRarityLatter != null)
            imgRarityLatter.sprite = sprRarityLatter;
        if (imgRarityBg != null)
            imgRarityBg.sprite = sprRarityBg;

        // Every type gets an icon sprite, even the types whose branch then hides the icon.
        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);

        switch (itype)
        {
            // Currencies look the same as the default branch: grade icon 9, the first rarity
            // background color, and every overlay hidden.
            case (int)eItemType.Credit:
            case (int)eItemType.Cash:
            case (int)eItemType.TicketEnhance:
                {
                    imgIcon.enabled = true;

                    imgBg.sprite = AddressableMgr.GetGradeIcon(9);
                    imgBg.color = Global.CLR_RarityBack[0];

                    imgSpirit.enabled = false;

                    imgRarity.enabled = false;

                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;

                    txtRarity.enabled = false;

                }
                break;

            case (int)eItemType.Weapon:
            case (int)eItemType.Armor:
            case (int)eItemType.Shoes:
            case (int)eItemType.Bag:
            case (int)eItemType.Ring:
            case (int)eItemType.Pendant:
            case (int)eItemType.Artifact:
                {

                    // Rarity and grade come from the gear's table row: rarity picks the sprites
                    // and label, and grade counts stars. This is the only branch that re-enables
                    // imgBg.
                    dGear gear = DataHandler.GetGearEquip(itype, icode);

                    imgIcon.enabled = true;

                    imgBg.enabled = true;

                    imgBg.sprite = AddressableMgr.GetGradeIcon(gear.rarity);
                    if (imgRarityLatter != null)
                    {
                        imgRarityLatter.sprite = AddressableMgr.GetGradeLatterIcon(gear.rarity);
                    }
                    if (imgRarityBg != null)
                    {
                        imgRarityBg.sprite = AddressableMgr.GetGradeLatterIcon(gear.rarity);
                    }
                    // White lets the grade sprite show its own colors instead of keeping a tint
                    // from an earlier fill.
                    imgBg.color = Color.white;

                    imgSpirit.enabled = false;

                    imgRarity.color = Color.white;
                    imgRarity.sprite = AddressableMgr.GetGradeLatterIcon(gear.rarity);
                    imgRarity.enabled = true;

                    // Shows the first grade stars. For example, with grade 3 and five star images,
                    // indices 0, 1 and 2 are on and 3 and 4 are off.
                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = i < gear.grade;

                    txtRarity.text = Global.STR_Rarity[gear.rarity];
                    txtRarity.enabled = true;

                }
                break;

            // Pets keep the restored prefab background sprite and only tint it by rarity. That
            // rarity must be a valid index into CLR_RarityBack, CLR_RarityFront and STR_Rarity.
            case (int)eItemType.Pet:
                {


                    //중앙 이미지

                    imgIcon.enabled = true;

                    //펫은 별 없

                    int irarity = DataHandler.GetPetRarity(icode);

                    //등급

                    imgBg.color = Global.CLR_RarityBack[irarity];

                    //스피릿

                    imgSpirit.enabled = false;

                    //등급 별 이미지

                    imgRarity.color = Global.CLR_RarityFront[irarity];
                    imgRarity.enabled = true;

                    //등급 별

                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;

                    //등급 이름

                    txtRarity.text = Global.STR_Rarity[irarity];
                    txtRarity.enabled = true;

                }
                break;

            case (int)eItemType.PetSpirit:
                {
                    imgIcon.enabled = true;
                    // A negative code draws an empty slot: the icon is on, the background uses the
                    // pet-spirit color, and every rarity part is hidden.
                    if (icode < 0)  //영혼석 null 표시
                    {

                        //배경

                        imgBg.color = Global.CLR_BackPetSpirit;

                        //스피릿

                        imgSpirit.enabled = false;

                        //등급 이미지

                        imgRarity.enabled = false;

                        //별

                        for (int i = 0; i < imgStars.Length; i++)
                            imgStars[i].enabled = false;

                        //등급 이름

                        txtRarity.enabled = false;

                    }
                    else
                    {

                        // A real stone uses the pet's rarity for the grade background and shows
                        // the spirit mark; no other branch enables it.
                        int irarity = DataHandler.GetPetRarity(icode);

                        imgBg.sprite = AddressableMgr.GetGradeIcon(irarity);
                        imgBg.color = Color.white;

                        //스피릿

                        imgSpirit.enabled = true;

                        //등급 이미지

                        imgRarity.color = Global.CLR_RarityFront[irarity];
                        imgRarity.enabled = true;

                        //별

                        for (int i = 0; i < imgStars.Length; i++)
                            imgStars[i].enabled = false;

                        //등급 이름

                        txtRarity.text = Global.STR_Rarity[irarity];
                        txtRarity.enabled = true;

                    }
                }
                break;

            case (int)eItemType.Skill:
            case (int)eItemType.Spell:
                {

                    //중앙 이미지

                    imgIcon.enabled = true;

                    // Rarity here is looked up by type and code together, unlike the pet lookup by
                    // code alone.
                    int irarity = DataHandler.GetSkillRarity(itype, icode);

                    //등급

                    imgBg.color = Global.CLR_RarityBack[irarity];

                    //스피릿

                    imgSpirit.enabled = false;

                    //등급 이미지

                    imgRarity.color = Global.CLR_RarityFront[irarity];
                    imgRarity.enabled = true;

                    //별

                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;

                    //등급 이름

                    txtRarity.text = Global.STR_Rarity[irarity];
                    txtRarity.enabled = true;

                }
                break;

            case (int)eItemType.PetExpri:
            case (int)eItemType.PetExpNormal:
            case (int)eItemType.PetExpSpecial:
                {

                    // The tile shows no icon at all, only a background colored by
                    // DataHandler.GetColor for this code.
                    imgIcon.enabled = false;

                    imgBg.color = DataHandler.GetColor(icode);

                    imgSpirit.enabled = false;

                    imgRarity.enabled = false;

                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;

                    txtRarity.enabled = false;

                }
                break;

            case (int)eItemType.CostumeSkin:
            case (int)eItemType.CostumEye:
                imgIcon.enabled = true;

                imgBg.color = Global.CLR_BackCos;

                imgSpirit.enabled = false;

                imgRarity.enabled = false;

                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;

                txtRarity.enabled = false;

                break;
            case (int)eItemType.Chest:

                dBox box = DataHandler.GetBox(icode);

                imgIcon.enabled = true;
                imgBg.color = Global.CLR_RarityBack[box.rarity];
                imgSpirit.enabled = false;

                // Rarity 0 or below hides every overlay. This break leaves the whole switch, so
                // the pvp check at the end still runs.
                if (box.rarity <= 0)
                {
                    imgRarity.enabled = false;
                    for (int i = 0; i < imgStars.Length; i++)
                        imgStars[i].enabled = false;

                    txtRarity.enabled = false;

                    break;
                }

                imgRarity.color = Global.CLR_RarityFront[box.rarity];
                imgRarity.enabled = true;
                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = i < box.grade;

                txtRarity.text = Global.STR_Rarity[box.rarity];
                txtRarity.enabled = true;

                break;
            // Any type not listed falls here and looks like a currency tile.
            default:
                imgIcon.enabled = true;

                imgBg.sprite = AddressableMgr.GetGradeIcon(9);

                imgBg.color = Global.CLR_RarityBack[0];

                imgSpirit.enabled = false;

                imgRarity.enabled = false;

                for (int i = 0; i < imgStars.Length; i++)
                    imgStars[i].enabled = false;

                txtRarity.enabled = false;

                break;
        }

        // This runs after every branch, so a pvp tile always ends with a transparent background
        // whatever color the type chose; the sprites and overlays are left as set.
        if (bpvp)
            imgBg.color = Color.clear;

    }
}

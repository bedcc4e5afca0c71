using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Numerics = System.Numerics;

/// <summary>
/// The widgets are found on first use, so a tile can be filled or cleared before anything
/// else has run.
/// </summary>
public class GoodsItem : MonoBehaviour
{
    protected Image imgBg;
    protected Image imgIcon;
    protected Image imgSpirit;
    protected Image imgRarity;
    protected Image[] imgStars;
    protected TextMeshProUGUI txtRarity;
    protected TextMeshProUGUI txtCount;

    /// <summary>
    /// Only some prefabs carry these two, so they are set in the prefab and may stay empty.
    /// </summary>
    [SerializeField] protected Image imgRarityLatter;
    [SerializeField] protected Image imgRarityBg;

    protected virtual void Init()
    {
        imgBg = GetComponent<Image>();
        imgIcon = transform.Find("icon").GetComponent<Image>();
        imgSpirit = transform.Find("spirit").GetComponent<Image>();
        imgRarity = transform.Find("rarity").GetComponent<Image>();
        imgStars = transform.Find("stars").GetComponentsInChildren<Image>();
        txtRarity = transform.Find("txtRarity").GetComponent<TextMeshProUGUI>();
        txtCount = transform.Find("txtCount").GetComponent<TextMeshProUGUI>();
    }

    public virtual void ReleaseData()
    {
        if (imgIcon == null)
            Init();
        imgIcon.sprite = null;
        txtCount.text = null;
    }

    /// <summary>
    /// bpvp makes the frame transparent, as on the arena reward rows.
    /// </summary>
    public virtual void SetGoods(int itype, int icode, Numerics.BigInteger icount, bool bpvp = false)
    {
        if (imgIcon == null)
            Init();
        imgIcon.sprite = AddressableMgr.GetIcon(itype, icode);
        imgIcon.enabled = true;
        txtCount.text = FormatString.BigIntString1(icount);
        imgBg.color = bpvp ? Color.clear : Color.white;
    }

    public void SetData(IVDataFormat.nGoods goods)
    {
        SetGoods(goods.propertyType, goods.propertyId, goods.propertyCount);
    }
}

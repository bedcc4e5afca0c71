/*
 * Goods tile with a name label: it draws the item through GoodsItem, then writes the goods name
 * and left-aligns the count.
 */
using UnityEngine;
using UnityEngine.UI;
using Numerics = System.Numerics;

using TMPro;

public class GoodsNameItem : GoodsItem
{
    protected TextMeshProUGUI txtName;

    protected override void Init()
    {
        base.Init();
        txtName = transform.Find("txtName")
            .GetComponent<TextMeshProUGUI>();
    }

    public override void ReleaseData()
    {
        base.ReleaseData();
        txtName.text = null;
    }

    public override void SetGoods(int itype, int icode, Numerics.BigInteger icount, bool bpvp = false)
    {

        // The caller's pvp flag is not forwarded; false is passed every time.
        base.SetGoods(itype, icode, icount, false);

        txtName.text = FormatString.GetGoodsName(itype, icode);
        txtCount.alignment = TextAlignmentOptions.Left;
    }

}

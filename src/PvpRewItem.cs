/*
 * One row of the weekly pvp reward list. InitCell finds its parts once and must run before SetData
 * or SetFloat. SetData shows the try-count condition and the reward, then picks the claimable,
 * claimed or unreached state.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Coffee.UIEffects;

using IVDataFormat;

public class PvpRewItem : MonoBehaviour
{


    private TextMeshProUGUI txtCond;
    private GoodsItem goodsRew;
    private UIShiny shinyRew;
    private GameObject goBadge;
    private GameObject goClose;
    private GameObject goClear;

    public void InitCell()
    {
        Transform tr = this.transform;

        txtCond = tr.Find("txtCond").GetComponent<TextMeshProUGUI>();
        goodsRew = tr.Find("GoodsItem").GetComponent<GoodsItem>();
        shinyRew = goodsRew.transform.Find("icon").GetComponent<UIShiny>();
        goBadge = tr.Find("badge").gameObject;
        goClose = tr.Find("close").gameObject;
        goClear = tr.Find("clear").gameObject;


    }
    public void SetFloat(float fvalue)
    {
        shinyRew.effectFactor = fvalue;

    }
    public void SetData(int itemid)
    {
        dPvpRew data = DataHandler.GetPvpReward(itemid);

        txtCond.text = FormatString.StringFormat(LocalizationText.GetText("all_trycnt"), data.condValue);

        goodsRew.SetGoods(data.rewardType, data.rewardId, data.rewardCount, true);

        // Rows compare reward ids. With rewardWeekly 2 and an available entry whose id is 4, row 3
        // gets the badge, row 2 shows clear and close, and row 5 shows neither. A negative
        // available index counts as id 0.
        int availweekly = DataHandler.pvpPlay.availWeeklyIndex < 0 ? 0 : DataHandler.GetPvpReward(DataHandler.pvpPlay.availWeeklyIndex).id;
        int rewweekly = DataHandler.pvpPlay.rewardWeekly;

        goBadge.SetActive(rewweekly < data.id && availweekly >= data.id);
        goClear.SetActive(rewweekly >= data.id);
        goClose.SetActive(goClear.activeSelf);

    }

    public void BtnGetReward()
    {
        if (!goClose.activeSelf && goBadge.activeSelf)
        {
            SoundMgr.PlaySfx(SoundName.BtnPress);
            PvpMgr.SGetReward();

        }

    }

}

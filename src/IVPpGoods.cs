/*
 * Shows a reward popup that lists goods. Open resizes the panel for one, two or three lines of up
 * to 11 entries, fills one GoodsNameItem per good, hides the rest and may schedule an auto-close.
 * The Yes button hides the popup, releases every item's data and then runs the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVPpGoods : MonoBehaviour
{
    protected RectTransform rtrfSelf;
    protected TextMeshProUGUI txtTitle;
    protected GoodsNameItem[] goodsNameItems;

    protected Action actionBtnYes;

    public bool IsOpen() { return gameObject.activeSelf;}
    public void Init()
    {
        rtrfSelf         = GetComponent<RectTransform>();
        txtTitle = rtrfSelf.Find("titlebg").transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        // Passing true includes inactive items, which Open deactivates when there are fewer goods
        // than items.
        goodsNameItems   = rtrfSelf.Find("wrapper").GetComponentsInChildren<GoodsNameItem>(true);
    }

    public void Open(IVDataFormat.nGoods[] goods, Action actionyes = null, string strtitle = null, float ftime = 0)
    {
        CancelInvoke("Close");

        if (string.IsNullOrEmpty(strtitle))
            strtitle = LocalizationText.GetText("all_rewardget");

        txtTitle.text = strtitle;
        actionBtnYes= actionyes;

        // 11개 이하 이하에 따라 배경 및 위치 조정
        if (goods.Length <= 11)
        {
            var size = rtrfSelf.sizeDelta;
            size.y = 200;
            rtrfSelf.sizeDelta = size;
            GameUIMgr.SetLineSML(1);
        }
        else if (goods.Length <= 22)
        {
            var size = rtrfSelf.sizeDelta;
            size.y = 340;
            rtrfSelf.sizeDelta = size;
            GameUIMgr.SetLineSML(2);
        }
        else
        {
            var size = rtrfSelf.sizeDelta;
            size.y = 480;
            rtrfSelf.sizeDelta = size;
            GameUIMgr.SetLineSML(3);
        }

        for (int i = 0; i < goodsNameItems.Length; i++)
        {
            // Goods beyond the number of items are not shown.
            if (i >= goods.Length)
            {
                goodsNameItems[i].gameObject.SetActive(false);
                continue;
            }
            goodsNameItems[i].SetData(goods[i]);
            goodsNameItems[i].gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
        if (ftime > 0)
        {
            Invoke("Close", ftime);
        }

    }

    protected void Close()
    {
        // The timed close skips the item release and the callback.
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);
    }

    public void BtnYesPressed()
    {
        CancelInvoke("Close");
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);

        for (int i = 0; i < goodsNameItems.Length; i++)
        {
            goodsNameItems[i].ReleaseData();
        }

        if (actionBtnYes != null)
        {
            actionBtnYes();
        }
    }
}

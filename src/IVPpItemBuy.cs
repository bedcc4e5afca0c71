/*
 * Confirm popup for buying or using an item. Open shows the item through GoodsItem along with its
 * name, puts the price and the paying currency's icon on the Yes button, and stores both
 * callbacks. Either button plays the press sound, tells GameUIMgr a popup closed, hides the popup
 * and then runs its callback if one was given.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVPpItemBuy : MonoBehaviour
{
    protected Image imgBtnYes;
    protected Image imgBuyIcon;
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtBtnYes;
    protected TextMeshProUGUI txtBtnNo;
    protected TextMeshProUGUI txtName;
    protected GoodsItem goodsItem;

    protected Action actionBtnYes;
    protected Action actionBtnNo;

    public bool IsOpen() { return gameObject.activeSelf; }
    public virtual void Init()
    {
        imgBtnYes        = transform.Find("btnYes").GetComponent<Image>();
        imgBuyIcon       = imgBtnYes.transform.Find("icon").GetComponent<Image>();
        txtTitle	     = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
	    txtBtnYes	     = imgBtnYes.transform.Find("txt").GetComponent<TextMeshProUGUI>();
	    txtBtnNo	     = transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
        txtName          = transform.Find("txtName").GetComponent<TextMeshProUGUI>();
        goodsItem        = transform.Find("GoodsItem").GetComponent<GoodsItem>();
    }

    public void Open(IVDataFormat.nGoods goods, int ibuytype, int ibuyid, int iprice, Action actionyes, Action actionno = null, string strtitle = null, string strno = null, Sprite sprBtn = null)
    {
        if (string.IsNullOrEmpty(strtitle)) {
            // The title and the No label fall back to the localized "all_use" and "all_cancel"
            // when they are null or empty.
            strtitle = LocalizationText.GetText("all_use");
        }
        if (string.IsNullOrEmpty(strno)) {
            strno = LocalizationText.GetText("all_cancel");
        }

        txtTitle.text = strtitle;
        txtBtnNo.text = strno;
        txtBtnYes.text = FormatString.TextInt(iprice);
        txtName.text = FormatString.GetGoodsName(goods.propertyType, goods.propertyId);
        if (sprBtn != null)
        {
            // Without sprBtn the button keeps whatever sprite it last had, including one passed by
            // an earlier Open.
            imgBtnYes.sprite = sprBtn;
        }
        imgBuyIcon.sprite = AddressableMgr.GetIcon(ibuytype, ibuyid);
        // The Yes text colour is set back to white on every Open.
        txtBtnYes.color = Global.CLR_White;

        goodsItem.SetData(goods);

        actionBtnYes = actionyes;
        actionBtnNo = actionno;

        gameObject.SetActive(true);
    }

    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);

        if (actionBtnYes != null)
        {
            // Runs after hiding, so a callback may reopen the popup.
            actionBtnYes();
        }
    }

    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);

        if (actionBtnNo != null)
        {
            actionBtnNo();
        }
    }
}

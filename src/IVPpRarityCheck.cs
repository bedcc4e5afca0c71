/*
 * Drives a confirmation popup that shows an item and seven rarity toggles, passes the chosen
 * rarities back as a flag set, and runs callbacks the caller supplies. Init must run once before
 * Open, because it finds every child widget by path. Open fills in the text, loads the rarity
 * flags into the toggles and stores three callbacks. While the popup is open, the caller can read
 * the toggles back with GetPopupRarityCheck and enable or disable the yes button with SetBtnYes.
 * Either button closes the popup before running its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class IVPpRarityCheck : MonoBehaviour
{
	protected TextMeshProUGUI txtTitle;
	protected TextMeshProUGUI txtDesc;
	protected TextMeshProUGUI txtBtnYes;
	protected TextMeshProUGUI txtBtnNo;

	protected GoodsItem goodsItem;
	/// <summary>
	/// Filled in hierarchy order, including inactive toggles. Indices 0 to 6 are read as Normal,
	/// Rare, Epic, Unique, Hero, Legend and Myth, so the tgls child needs at least seven toggles in
	/// that order.
	/// </summary>
	protected Toggle[] tglRarities;
	protected ButtonIV btnYes;

	protected System.Action actionToggle;
	protected System.Action actionBtnYes;
	protected System.Action actionBtnNo;

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	public virtual void Init()
	{
		btnYes = transform.Find("btnYes").GetComponent<ButtonIV>();

		txtTitle = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
		txtDesc = transform.Find("txtDesc").GetComponent<TextMeshProUGUI>();
		txtBtnYes = btnYes.transform.Find("txt").GetComponent<TextMeshProUGUI>();
		txtBtnNo = transform.Find("btnNo/txt").GetComponent<TextMeshProUGUI>();
		goodsItem = transform.Find("GoodsItem").GetComponent<GoodsItem>();
		tglRarities = transform.Find("tgls").GetComponentsInChildren<Toggle>(true);
	}

	public void Open(IVDataFormat.nGoods goodsuse, IVDataFormat.fRangeRarity rarities, Action actiontoggle, Action actionyes, Action actionno = null,
	string strtitle = null, string strdesc = null, string stryes = null, string strno = null)
	{
		// A null or empty title, yes label or no label falls back to localized text, and the title
		// and yes label use the same key. The description gets no default.
		if (string.IsNullOrEmpty(strtitle))
		{
			strtitle = LocalizationText.GetText("all_use");
		}
		if (string.IsNullOrEmpty(stryes))
		{
			stryes = LocalizationText.GetText("all_use");
		}
		if (string.IsNullOrEmpty(strno))
		{
			strno = LocalizationText.GetText("all_cancel");
		}


		txtTitle.text = strtitle;
		txtDesc.text = strdesc;
		txtBtnYes.text = stryes;
		txtBtnNo.text = strno;

		goodsItem.SetData(goodsuse);
		// A toggle is on only when its whole flag is set in rarities; for example, Normal|Epic
		// turns on toggles 0 and 2. SetIsOnWithoutNotify keeps this loading step from firing the
		// toggles' change listeners.
		tglRarities[0].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Normal) == IVDataFormat.fRangeRarity.Normal);
		tglRarities[1].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Rare) == IVDataFormat.fRangeRarity.Rare);
		tglRarities[2].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Epic) == IVDataFormat.fRangeRarity.Epic);
		tglRarities[3].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Unique) == IVDataFormat.fRangeRarity.Unique);
		tglRarities[4].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Hero) == IVDataFormat.fRangeRarity.Hero);
		tglRarities[5].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Legend) == IVDataFormat.fRangeRarity.Legend);
		tglRarities[6].SetIsOnWithoutNotify((rarities & IVDataFormat.fRangeRarity.Myth) == IVDataFormat.fRangeRarity.Myth);
		actionToggle = actiontoggle;
		actionBtnYes = actionyes;
		actionBtnNo = actionno;
		gameObject.SetActive(true);

	}

	public void SetBtnYes(bool binteractable)
	{
		btnYes.interactable = binteractable;
	}

	public IVDataFormat.fRangeRarity GetPopupRarityCheck()
	{
		// Rebuilds the flag set from the toggles in the same index order Open uses. With no toggle
		// on, it returns None.
		IVDataFormat.fRangeRarity packRaritys = IVDataFormat.fRangeRarity.None;

		if (tglRarities[0].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Normal;
		}
		if (tglRarities[1].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Rare;
		}
		if (tglRarities[2].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Epic;
		}
		if (tglRarities[3].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Unique;
		}
		if (tglRarities[4].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Hero;
		}
		if (tglRarities[5].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Legend;
		}
		if (tglRarities[6].isOn == true)
		{
			packRaritys |= IVDataFormat.fRangeRarity.Myth;
		}
		return packRaritys;
	}

	public void ToggleCheck()
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);

		if (actionToggle != null)
		{
			actionToggle();
		}
	}
	public void BtnYesPressed()
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);
		// The popup is closed and deactivated before the callback runs, so the callback sees it
		// already closed.
		GameUIMgr.SOnClosePopup();
		gameObject.SetActive(false);

		if (actionBtnYes != null)
		{
			actionBtnYes();
		}
	}

	public void BtnNoPressed()
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);
		GameUIMgr.SOnClosePopup();
		gameObject.SetActive(false);

		if (actionBtnNo != null)
		{
			actionBtnNo();
		}
	}
}

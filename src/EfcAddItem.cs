/*
 * Shows one extra-effect line with a lock toggle: an open panel when the line exists, or a closed
 * panel with its unlock condition. Init must run before anything else because it finds the
 * children the rest use, and SetLines calls it on each item before filling it. bEmpty tracks
 * whether the line holds an effect and feeds IsChangable. Toggling a lock plays a sound, swaps the
 * lock icons and asks the manager chosen by iType to recompute the effect-add cost.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EfcAddItem : MonoBehaviour
{
	/// <summary>
	/// The shown lines whose lock is on; each makes a reroll of the others cost more.
	/// </summary>
	public static int CountLocked(EfcAddItem[] items)
	{
		int ilocked = 0;
		foreach (EfcAddItem item in items)
		{
			if (item.gameObject.activeSelf && item.GetComponent<Toggle>().isOn)
				ilocked++;
		}
		return ilocked;
	}

	/// <summary>
	/// Sets the slots up from the lines their owner holds; the slots past them open at a later
	/// awakening. An owner with no lines in the player's data (null) shows its slots empty.
	/// </summary>
	public static void SetLines(EfcAddItem[] items, int[] lines)
	{
		// Example with four items and a two-entry array: items 0 and 1 open with those two
		// effects, and items 2 and 3 close with conditions 3 and 4.
		for (int i = 0; i < items.Length; i++)
		{
			items[i].Init();
			// When lines is null, each item is only cleared, and its open or closed panel is left
			// as it was.
			if (lines == null)
			{
				items[i].SetEffect(-1);
			}
			else if (i < lines.Length)
			{
				items[i].SetOpen(true);
				items[i].SetEffect(lines[i]);
			}
			else
			{
				items[i].SetOpen(false);
				items[i].SetCondition(i + 1);
			}
		}
	}

	[SerializeField]
	private int iType;

	private Toggle tglLock;

	private GameObject goOpened;

	private GameObject goClosed;

	private Image imgUnlock;

	private Image imgLock;

	private TextMeshProUGUI txtNumber;

	private TextMeshProUGUI txtAbility;

	private bool bEmpty = true;

	public void Init()
	{
		Transform transform = base.transform;
		tglLock = GetComponent<Toggle>();
		goOpened = transform.Find("open").gameObject;
		goClosed = transform.Find("close").gameObject;
		imgUnlock = goOpened.transform.Find("imgUnlock").GetComponent<Image>();
		imgLock = goOpened.transform.Find("imgLock").GetComponent<Image>();
		txtNumber = goOpened.transform.Find("txtNumber").GetComponent<TextMeshProUGUI>();
		txtAbility = goOpened.transform.Find("txtAbility").GetComponent<TextMeshProUGUI>();
	}

	public void SetCondition(int iawaken)
	{
		// The same number goes into a different localized wording depending on
		// GuardianMgr.GetIsOpenAwaken.
		if (GuardianMgr.GetIsOpenAwaken())
		{
			goClosed.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("guardian_awaken_lock"), iawaken.ToString());
		}
		else
		{
			goClosed.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FormatString.StringFormat(LocalizationText.GetText("all_awakenopen"), iawaken.ToString());
		}
	}

	public void SetCondition(string strcond)
	{
		goClosed.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = strcond;
	}

	public bool IsChangable()
	{
		// A line is changeable only when it is shown and open, and then only if it is either empty
		// or not locked.
		if (base.gameObject.activeSelf && goOpened.activeSelf)
		{
			if (!bEmpty)
			{
				return !tglLock.isOn;
			}
			return true;
		}
		return false;
	}

	public void SetChangeOpen(bool bopen)
	{
		tglLock.interactable = bopen;
		goOpened.SetActive(bopen);
		goClosed.SetActive(!bopen);
		imgLock.gameObject.SetActive(!bopen);
		imgUnlock.gameObject.SetActive(bopen);
		// Clears the lock without raising the toggle event, so no cost recalculation is triggered.
		tglLock.SetIsOnWithoutNotify(false);
	}

	public void SetOpen(bool bopen)
	{
		goOpened.SetActive(bopen);
		goClosed.SetActive(!bopen);
	}

	public void SetEffect(int key)
	{
		// Any negative key is an empty line. The icons go transparent, the empty-line text is
		// shown, and the lock is cleared silently so an empty line never stays locked.
		if (key < 0)
		{
			bEmpty = true;
			imgLock.color = Global.CLR_Trans;
			imgUnlock.color = Global.CLR_Trans;
			txtAbility.text = LocalizationText.GetText("efc0");
			txtAbility.color = Global.CLR_RarityBack[0];
			txtNumber.color = txtAbility.color;
			tglLock.SetIsOnWithoutNotify(false);
			imgLock.gameObject.SetActive(false);
			imgUnlock.gameObject.SetActive(true);
			return;
		}
		bEmpty = false;
		IVDataFormat.dExtraAbility extraAbility = DataHandler.GetExtraAbility(key);
		imgLock.color = Global.CLR_White;
		imgUnlock.color = Global.CLR_White;
		txtAbility.text = FormatString.TextEffectTitleValue(extraAbility.abilityType, extraAbility.abilityValue);
		txtAbility.color = Global.CLR_RarityBack[extraAbility.rarity];
		txtNumber.color = txtAbility.color;
	}

	public void SetEffect(IVDataFormat.eEffectType abilitytype, long abilityvalue)
	{
		// Uses the same empty look as a negative key. Otherwise the text is white rather than
		// coloured by rarity, since no rarity is given here.
		if (abilitytype == IVDataFormat.eEffectType.none)
		{
			bEmpty = true;
			imgLock.color = Global.CLR_Trans;
			imgUnlock.color = Global.CLR_Trans;
			txtAbility.text = LocalizationText.GetText("efc0");
			txtAbility.color = Global.CLR_RarityBack[0];
			txtNumber.color = txtAbility.color;
			tglLock.SetIsOnWithoutNotify(false);
			imgLock.gameObject.SetActive(false);
			imgUnlock.gameObject.SetActive(true);
		}
		else
		{
			bEmpty = false;
			imgLock.color = Global.CLR_White;
			imgUnlock.color = Global.CLR_White;
			txtAbility.text = FormatString.TextEffectTitleValue(abilitytype, abilityvalue);
			txtAbility.color = Global.CLR_White;
			txtNumber.color = txtAbility.color;
		}
	}

	public void ToggleLock(bool btoggle)
	{
		SoundMgr.PlaySfx(SoundName.BtnPress);
		imgLock.gameObject.SetActive(btoggle);
		imgUnlock.gameObject.SetActive(!btoggle);
		// iType decides which manager reprices the effect-add action after the lock changes.
		if (iType == 200)
		{
			BagMgr.SSetEfcAddCost();
		}
		else if (iType == 241)
		{
			PetMgr.SSetEfcAddCost();
		}
		else
		{
			GuardianMgr.SSetEfcAddCost();
		}
	}
}

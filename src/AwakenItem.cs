/*
 * Drives one awakening slot's row. A locked slot shows a panel with its unlock condition, and an
 * open slot shows its extra ability and a lock toggle. FirstOpen must run first, because it finds
 * every child object the other methods use, and it decides whether the slot is open by comparing
 * the server's awakening count with key. key is 1-based and picks entry key - 1 of the per-preset
 * arrays in DataHandler. The lock toggle and the saved awakenUnlock flag are kept inverted: the
 * toggle is on exactly when the saved flag is false, and AwakenLockButton writes that back and
 * asks EnhanceMgr to reprice rerolls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AwakenItem : MonoBehaviour
{
	[SerializeField]
	private int key;

	private GameObject awakenUnlock;

	private GameObject awakenLock;

	private Toggle abilityLock;

	private TextMeshProUGUI txtAbility;

	private GameObject numberCircle;

	private TextMeshProUGUI txtNumber;

	private GameObject btnLock;

	[SerializeField]
	private Image imgUnlock;

	[SerializeField]
	private Image imgLock;

	private TextMeshProUGUI txtUnlockCondition;

	private bool isUnlock = false;

	/// <summary>
	/// Mirrors the lock toggle after FirstOpen or AwakenLockButton; SetIsUnlock on its own does not
	/// update it.
	/// </summary>
	private bool isAbilityLock = false;

	public void SetKey(int Key)
	{
		key = Key;
	}

	public bool GetIsUnlock()
	{
		return isUnlock;
	}

	public void SetIsUnlock(bool isunlock)
	{
		// Inverts the saved flag: a saved true leaves the toggle off, meaning the line is not
		// locked. Setting isOn this way raises the toggle's value-changed event when the value
		// changes.
		abilityLock.isOn = !isunlock;
	}

	public void UnlockAbilitySlot()
	{
		isUnlock = true;
	}

	public bool GetIsAbilityLock()
	{
		return isAbilityLock;
	}

	public void FirstOpen()
	{
		awakenUnlock = base.transform.Find("AwakenUnlock").gameObject;
		awakenLock = base.transform.Find("AwakenLock").gameObject;
		abilityLock = awakenUnlock.transform.Find("btnLock").GetComponent<Toggle>();
		txtAbility = awakenUnlock.transform.Find("txtEffect").GetComponent<TextMeshProUGUI>();
		txtNumber = awakenUnlock.transform.Find("txtNumber").GetComponent<TextMeshProUGUI>();
		txtUnlockCondition = awakenLock.transform.Find("txtUnlockCondition").GetComponent<TextMeshProUGUI>();
		// btnLock is the same child the toggle sits on, so ShowAbility's show and hide calls and
		// UnlockLockButton all act on one object.
		btnLock = awakenUnlock.transform.Find("btnLock").gameObject;
		txtAbility.text = "";
		isAbilityLock = false;
		// The slot opens once the awakening count reaches key. With a count of 2, slots 1 and 2
		// open and slot 3 stays locked.
		if (DataHandler.GetServerAwakenSlots().awaken < key)
		{
			isUnlock = false;
			awakenUnlock.SetActive(false);
			awakenLock.SetActive(true);
		}
		else
		{
			isUnlock = true;
			awakenUnlock.SetActive(true);
			awakenLock.SetActive(false);
			SetIsUnlock(DataHandler.AwakenSlot.awakenUnlock[DataHandler.AwakenSlot.usePreset][key - 1]);
			// A negative extra id marks an empty slot; it cannot be locked, so the line it gets from a
			// reroll starts unlocked.
			if (DataHandler.GetServerAwakenSlots().extras[DataHandler.AwakenSlot.usePreset][key - 1] < 0)
			{
				abilityLock.SetIsOnWithoutNotify(false);
			}
			ShowAbility();
		}
		// Set in both branches so the text is already filled if the slot is later opened through
		// UnlockSlot.
		txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("awaken_unlock_slot_condition"), key);
		if (abilityLock.isOn)
		{
			abilityLock.isOn = true;
			isAbilityLock = true;
		}
	}

	public void Localize()
	{
		txtUnlockCondition.text = FormatString.StringFormat(LocalizationText.GetText("awaken_unlock_slot_condition"), key);
		ShowAbility();
	}

	public void AwakenLockButton()
	{
		// The toggle's state is read before anything else, and that value alone decides which
		// branch runs.
		bool isOn = abilityLock.isOn;
		SoundMgr.PlaySfx(SoundName.BtnPress);
		// While auto reroll runs, the toggle is set to the opposite of the value just read without
		// raising its event, and nothing is saved.
		if (EnhanceMgr.GetAutoReroll())
		{
			if (isOn)
			{
				abilityLock.SetIsOnWithoutNotify(false);
			}
			else
			{
				abilityLock.SetIsOnWithoutNotify(true);
			}
			return;
		}
		imgUnlock.gameObject.SetActive(!isOn);
		imgLock.gameObject.SetActive(isOn);
		// Locking saves false and unlocking saves true, which keeps the flag the inverse of the
		// toggle. The reroll cost is recalculated on every change because locks affect it.
		if (isOn)
		{
			abilityLock.isOn = true;
			isAbilityLock = true;
			EnhanceMgr.RecalculateRerollCost();
			DataHandler.AwakenSlot.awakenUnlock[DataHandler.AwakenSlot.usePreset][key - 1] = false;
			DataHandler.AwakenSlot.Save();
		}
		else
		{
			abilityLock.isOn = false;
			isAbilityLock = false;
			EnhanceMgr.RecalculateRerollCost();
			DataHandler.AwakenSlot.awakenUnlock[DataHandler.AwakenSlot.usePreset][key - 1] = true;
			DataHandler.AwakenSlot.Save();
		}
	}

	public void RefreshView()
	{
		ShowAbility();
	}

	public void RefreshUnlock()
	{
		// Only redraws the panels to match isUnlock; it never changes isUnlock itself.
		if (!isUnlock)
		{
			awakenUnlock.SetActive(false);
			awakenLock.SetActive(true);
			return;
		}
		awakenUnlock.SetActive(true);
		awakenLock.SetActive(false);
		isUnlock = true;
		ShowAbility();
	}

	public void UnlockSlot()
	{
		// Unlike RefreshUnlock, this only swaps the panels and does not redraw the ability text.
		if (!isUnlock)
		{
			isUnlock = true;
			awakenUnlock.SetActive(true);
			awakenLock.SetActive(false);
		}
	}

	private void ShowAbility()
	{
		abilityLock.gameObject.SetActive(true);
		// A negative extra id is an empty slot. It shows the empty-line text in rarity colour 0
		// and hides the lock toggle so the slot cannot be locked.
		if (DataHandler.GetServerAwakenSlots().extras[DataHandler.AwakenSlot.usePreset][key - 1] < 0)
		{
			txtAbility.text = LocalizationText.GetText("efc0");
			txtAbility.color = Global.CLR_RarityBack[0];
			txtNumber.color = txtAbility.color;
			abilityLock.gameObject.SetActive(false);
			return;
		}
		awakenLock.SetActive(false);
		// Hiding awakenLock here keeps the lock panel off whenever a real ability is shown.
		IVDataFormat.dExtraAbility extraAbility = DataHandler.GetExtraAbility(DataHandler.GetServerAwakenSlots().extras[DataHandler.AwakenSlot.usePreset][key - 1]);
		txtAbility.text = FormatString.TextEffectTitleValue(extraAbility.abilityType, extraAbility.abilityValue);
		txtAbility.color = Global.CLR_RarityBack[extraAbility.rarity];
		txtNumber.color = txtAbility.color;
	}

	public void UnlockLockButton()
	{
		// Does nothing for a locked slot or when the button is already showing.
		if (btnLock.activeSelf || !isUnlock)
		{
			return;
		}
		btnLock.SetActive(true);
	}
}

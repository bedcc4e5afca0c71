/*
 * One tab in an event list. It shows an event's image, background colour, title, description and
 * remaining time, and opens the event when pressed. SetKey must come first, then FirstOpen to find
 * the children. Both FirstOpen and SecondOpen request the image from the server, and the SetImage
 * callback applies the colour and text. Exchange, Roulette and Raise events use a double timer
 * with a separate shop end, other events use one timer, and events not yet started show only a
 * countdown to their start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventTab : MonoBehaviour
{
	/// <summary>
	/// The event id that every method looks up through DataHandler.GetEvent.
	/// </summary>
	private int Key;

	[SerializeField]
	private Image bg;

	private Image imgEvent;

	private TextMeshProUGUI txtTitle;

	private TextMeshProUGUI txtExplain;

	private GameObject bgLock;

	private GameObject objSingleTimer;

	private TextMeshProUGUI txtSingleTimer;

	private GameObject objDoubleTimer;

	private TextMeshProUGUI txtDoubleTimer;

	private TextMeshProUGUI txtDoubleTimerShop;

	private GameObject objLockTimer;

	private TextMeshProUGUI txtLockTimer;

	public void SetKey(int key)
	{
		Key = key;
	}

	public void FirstOpen()
	{
		imgEvent = base.transform.Find("EventImage").GetComponent<Image>();
		txtTitle = base.transform.Find("txtTabTitle").GetComponent<TextMeshProUGUI>();
		txtExplain = base.transform.Find("txtTabExplain").GetComponent<TextMeshProUGUI>();
		bgLock = base.transform.Find("bgLock").gameObject;
		objSingleTimer = base.transform.Find("bgTime").gameObject;
		txtSingleTimer = objSingleTimer.transform.Find("txtTabLimitTime").GetComponent<TextMeshProUGUI>();
		objDoubleTimer = base.transform.Find("bgDoubleTime").gameObject;
		txtDoubleTimer = objDoubleTimer.transform.Find("txtTabLimitTime").GetComponent<TextMeshProUGUI>();
		txtDoubleTimerShop = objDoubleTimer.transform.Find("txtTabLimitShopTime").GetComponent<TextMeshProUGUI>();
		objLockTimer = base.transform.Find("LockEvent").gameObject;
		txtLockTimer = objLockTimer.transform.Find("txtLockTimer").GetComponent<TextMeshProUGUI>();

		// Picks the timer layout before the image arrives; TextSetting sets it again once the text
		// is filled.
		switch (DataHandler.GetEvent(Key).moveType)
		{
			case IVDataFormat.eEventMoveType.Exchange:
			case IVDataFormat.eEventMoveType.Roulette:
			case IVDataFormat.eEventMoveType.Raise:
				objSingleTimer.SetActive(false);
				objDoubleTimer.SetActive(true);
				break;
			default:
				objSingleTimer.SetActive(true);
				objDoubleTimer.SetActive(false);
				break;
		}
		BtnEvent(Key);
	}

	public void SecondOpen()
	{
		BtnEvent(Key);
	}

	public void Close()
	{
		// Clears the shown image; SecondOpen requests it again through BtnEvent.
		imgEvent.sprite = null;
	}

	/// <summary>
	/// Passes on the text from whichever timer layout is currently showing; an event that has not
	/// started shows neither and passes the single timer.
	/// </summary>
	public void BtnOpenEvent()
	{
		if (!objDoubleTimer.activeSelf)
		{
			EventMgr.SOpenEvent(Key, imgEvent.sprite, bg.color, txtTitle.text, txtExplain.text, txtSingleTimer.text);
		}
		else
		{
			EventMgr.SOpenEvent(Key, imgEvent.sprite, bg.color, txtTitle.text, txtExplain.text, txtDoubleTimer.text, txtDoubleTimerShop.text, soloupdate: false);
		}
		SoundMgr.PlaySfx(SoundName.BtnPress);
	}

	public void BtnEvent(int key)
	{
		IVDataFormat.dEvent @event = DataHandler.GetEvent(key);
		// An unknown key requests nothing, so the tab keeps its previous image and text.
		if (@event != null)
		{
			// SetImage runs as the callback and reads the event through the Key field, not through
			// this argument, so callers should pass Key.
			SvConnectManager.Instance.RequestEventImage(@event.path, SetImage);
		}
	}

	public void SetImage(Sprite img)
	{
		imgEvent.sprite = img;
		int[] bgColor = DataHandler.GetEvent(Key).bgColor;
		// Channels are stored as 0-255 integers and scaled to Unity's 0-1 range. For example,
		// {255, 128, 0} gives (1, about 0.502, 0).
		bg.color = new Color((float)bgColor[0] / 255f, (float)bgColor[1] / 255f, (float)bgColor[2] / 255f);
		TextSetting();
	}

	public void TextSetting()
	{
		IVDataFormat.dEvent @event = DataHandler.GetEvent(Key);
		// The numeric move type forms the localization keys, built with CombineAllString from
		// "event" or "eventdesc" and that number.
		string strMoveType = ((int)@event.moveType).ToString();
		txtTitle.text = LocalizationText.GetText(FormatString.CombineAllString("event", strMoveType));
		txtExplain.text = LocalizationText.GetText(FormatString.CombineAllString("eventdesc", strMoveType));
		// For an event that has not started, both end timers are hidden, the lock panel counts
		// down to the start, and no other timer text is set.
		if (@event.startAt > TimeUtils.Now())
		{
			objSingleTimer.SetActive(false);
			objDoubleTimer.SetActive(false);
			objLockTimer.SetActive(true);
			txtLockTimer.text = FormatString.CombineAllString(FormatString.TextLeftTimeDH(@event.startAt));
			return;
		}
		objLockTimer.SetActive(false);
		bool bDouble = @event.moveType == IVDataFormat.eEventMoveType.Exchange || @event.moveType == IVDataFormat.eEventMoveType.Raise || @event.moveType == IVDataFormat.eEventMoveType.Roulette;
		objSingleTimer.SetActive(!bDouble);
		objDoubleTimer.SetActive(bDouble);
		switch (@event.moveType)
		{
			case IVDataFormat.eEventMoveType.Attend10:
				{
					// Attend10 and Attend7 take their end times from fixed entries 0 and 2 of the
					// system attendance list rather than from the event's own endAt.
					txtSingleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(DataHandler.GetSysAttend()[0].endAt));
					break;
				}
			case IVDataFormat.eEventMoveType.Attend7:
				{
					txtSingleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(DataHandler.GetSysAttend()[2].endAt));
					break;
				}
			case IVDataFormat.eEventMoveType.Exchange:
			case IVDataFormat.eEventMoveType.Raise:
			case IVDataFormat.eEventMoveType.Roulette:
				txtDoubleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_drop_time"), " : ", FormatString.TextLeftTimeDH(@event.endAt));
				// The shop countdown runs three days past the event's end, so it uses endAt plus 3
				// days.
				txtDoubleTimerShop.text = FormatString.CombineAllString(LocalizationText.GetText("event_shop_time"), " : ", FormatString.TextLeftTimeDH(@event.endAt.AddDays(3.0)));
				break;
			default:
				txtSingleTimer.text = FormatString.CombineAllString(LocalizationText.GetText("event_time"), " : ", FormatString.TextLeftTimeDH(@event.endAt));
				break;
		}
	}
}

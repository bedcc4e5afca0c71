/*
 * Adds a No button and callback to the one-button popup. Its Open always closes on a press and
 * never auto-closes, and closing by group counts as a No press.
 */
using System;
using TMPro;
using UnityEngine;

public class IVPp2Button : IVPp1Button
{
    protected TextMeshProUGUI txtBtnNo;
    protected Action actionBtnNo;

    public override void Init()
    {
        base.Init();
        txtBtnNo = transform.Find("btnNo").Find("txt").GetComponent<TextMeshProUGUI>();
    }

    public void Open(string strmsg, Action actionyes = null, Action actionno = null, string strtitle = null, string stryes = null, string strno = null, int igroup = -1)
    {
        // The Yes label defaults to "all_yes" here, so the base default "all_ok" is never reached
        // through this Open.
        if (string.IsNullOrEmpty(stryes)) {
            stryes = LocalizationText.GetText("all_yes");
        }
        if (string.IsNullOrEmpty(strno)) {
            strno = LocalizationText.GetText("all_no");
        }

        txtBtnNo.text   = strno;

        actionBtnNo = actionno;

        // Passes bclose true and ftime 0, so the base Open schedules no timer.
        Open(strmsg, actionyes, strtitle, stryes, true, 0, igroup);
    }

    public override void CloseGroup(int igroup)
    {
        if (iGroup != igroup) return;

        BtnNoPressed();
    }

    public void BtnNoPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);

        CancelInvoke("Close");
        if (bClose)
        {
            GameUIMgr.SOnClosePopup();
            gameObject.SetActive(false);
        }

        // Runs after hiding, as in BtnYesPressed.
        if (actionBtnNo != null)
        {
            actionBtnNo();
        }
    }
}

/*
 * Drives a one-button message popup. Init caches the title, message and button texts. Open fills
 * them, using localized defaults, stores the Yes callback and an optional close group, and may
 * schedule an auto-close. A Yes press, or CloseGroup with the matching group, tells GameUIMgr a
 * popup closed and hides the popup when bClose is set, then runs the callback.
 */
using System;
using TMPro;
using UnityEngine;

public class IVPp1Button : MonoBehaviour
{
    protected bool bClose = true;           // 팝업창 눌렸을 때 닫혀야 하는지 여부
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtMsg;
    protected TextMeshProUGUI txtBtnYes;
    protected int iGroup = -1;              // 닫기 그룹
    protected Action actionBtnYes;

    public bool IsOpen() { return gameObject.activeSelf; }
    public virtual void Init()
    {
        txtTitle         = transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        txtMsg           = transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
        txtBtnYes        = transform.Find("btnYes").Find("txt").GetComponent<TextMeshProUGUI>();
    }

    public void Open(string strmsg, Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0, int igroup = -1)
    {
        // Drops any auto-close left from an earlier Open, so it cannot hide this one.
        CancelInvoke("Close");

        if (string.IsNullOrEmpty(strtitle)) {
            strtitle = LocalizationText.GetText("all_confirm");
        }
        if (string.IsNullOrEmpty(stryes)) {
            stryes = LocalizationText.GetText("all_ok");
        }

        txtTitle.text  = strtitle;
        txtMsg.text   = strmsg;
        txtBtnYes.text = stryes;

        actionBtnYes = actionyes;
        bClose = bclose;

        iGroup = igroup;

        gameObject.SetActive(true);
        if (ftime > 0)
        {
            // The timed close hides the popup without running the Yes callback.
            Invoke("Close", ftime);
        }
    }

    public virtual void CloseGroup(int igroup)
    {
        if (iGroup != igroup) return;

        BtnYesPressed();
    }

    protected void Close()
    {
        GameUIMgr.SOnClosePopup();
        gameObject.SetActive(false);
    }

    public void BtnYesPressed()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress, SoundName.none, SoundName.none);
        
        CancelInvoke("Close");
        if (bClose)
        {
            GameUIMgr.SOnClosePopup();
            gameObject.SetActive(false);
        }

        // The callback runs after hiding, so a callback that reopens the popup leaves it shown.
        if (actionBtnYes != null)
        {
            actionBtnYes();
        }
    }
}

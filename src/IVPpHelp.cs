/*
 * Help popup whose title is localized once in Init. Open shows it with the given message, and
 * Close tells GameUIMgr the help view closed before hiding it.
 */
using TMPro;
using UnityEngine;

public class IVPpHelp : MonoBehaviour
{
    protected RectTransform rtrfSelf;
    protected TextMeshProUGUI txtTitle;
    protected TextMeshProUGUI txtMsg;

    public bool IsOpen() { return gameObject.activeSelf; }
    public void Init()
    {
        rtrfSelf = GetComponent<RectTransform>();
        txtTitle = rtrfSelf.transform.Find("txtTitle").GetComponent<TextMeshProUGUI>();
        // The title is set only here, so it keeps the language that was active at Init.
        txtTitle.text = LocalizationText.GetText("title_help");
        txtMsg = rtrfSelf.Find("Sv").transform.Find("txtMsg").GetComponent<TextMeshProUGUI>();
    }

    public void Open(string strmsg)
    {
        gameObject.SetActive(true);
        txtMsg.text = strmsg;
    }

    public void Close()
    {
        GameUIMgr.SOnCloseHelp();
        gameObject.SetActive(false);
    }
}

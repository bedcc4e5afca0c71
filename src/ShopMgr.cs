/*
 * Shows the shop screen with a countdown to the next day, built from TimeUtils.NextDaySec.
 * SUpdateOneSec refreshes the countdown only while the canvas is shown; opening the shop and
 * SResetShop refresh it at once, so the text is current when it appears.
 */
using UnityEngine;
using TMPro;

public class ShopMgr : MonoBehaviour
{
    private static ShopMgr curMgr;

    [SerializeField] Canvas canvasUi;
    TextMeshProUGUI txtResetTime;

    void Awake()
    {
        curMgr = this;
        txtResetTime = canvasUi.transform.Find("txtResetTime").GetComponent<TextMeshProUGUI>();
        canvasUi.enabled = false;
    }

    public static void SUpdateOneSec()
    {
        if (curMgr != null && curMgr.canvasUi.enabled)
            curMgr.ShowResetTime();
    }

    void ShowResetTime()
    {
        txtResetTime.text = FormatString.TextTimeSec(TimeUtils.NextDaySec);
    }

    /// <summary>
    /// Called once DataHandler.ResetShop has cleared the day's purchases: the countdown starts on
    /// the new day.
    /// </summary>
    public static void SResetShop()
    {
        if (curMgr != null)
            curMgr.ShowResetTime();
    }

    public void OpenShop()
    {
        ShowResetTime();
        canvasUi.enabled = true;
    }

    public void CloseShop()
    {
        canvasUi.enabled = false;
    }
}

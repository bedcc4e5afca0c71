/*
 * Switches the power-save screen on and off. Sleeping shows the canvas, mutes the sound and lowers
 * the target frame rate to 30; waking hides the canvas, sets 60 and reloads the sound settings
 * from ES3 through SettingMgr. bSleep guards both ways, so a repeated sleep or wake does nothing.
 * GetIsSleep reports false when no instance is live, and SGetAutoSleep reads the stored choice,
 * which is on when unset.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle goes on underneath the power-save screen.
/// </summary>
public class SleepModeMgr : MonoBehaviour
{
    private static SleepModeMgr curMgr;

    const int I_SleepFrameRate = 30;
    const int I_AwakeFrameRate = 60;

    [SerializeField] Canvas canvasSleep;

    bool bSleep = false;

    void Awake()
    {
        curMgr = this;
        canvasSleep.enabled = false;
        canvasSleep.transform.Find("btnWake").GetComponent<Button>().onClick.AddListener(BtnWake);
    }

    public static bool GetIsSleep()
    {
        return curMgr != null && curMgr.bSleep;
    }

    public static bool SGetAutoSleep()
    {
        return ES3.Load<bool>(Global.ES3_AutoSleep, true);
    }

    public static void SOnSleep()
    {
        if (curMgr != null)
            curMgr.OnSleep();
    }

    void OnSleep()
    {
        if (bSleep)
            return;

        bSleep = true;
        canvasSleep.enabled = true;
        SoundMgr.SMute();
        Application.targetFrameRate = I_SleepFrameRate;
    }

    public void BtnWake()
    {
        if (!bSleep)
            return;

        bSleep = false;
        canvasSleep.enabled = false;
        Application.targetFrameRate = I_AwakeFrameRate;
        SettingMgr.SLoadSettingSound();
    }
}

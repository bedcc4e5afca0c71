/*
 * Runs the settings screen, with a system tab and an id tab, and keeps the settings in ES3 under
 * Global keys. Awake finds the controls by name, hooks up the buttons, reads the test flag once,
 * and binds each notify toggle. The stored value of each toggle is applied to NotifyMgr at start,
 * and again, with a save, on every change. The static methods also work without a live instance,
 * and the server save keeps its button locked until SSaveSucc or SSaveFail frees it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IVDataFormat;

public class SettingMgr : MonoBehaviour
{
    private static SettingMgr curMgr;

    [SerializeField] Canvas canvasSetting;
    GameObject goTabSys;
    GameObject goTabId;
    Button btnSaveServer;

    bool bTest;

    void Awake()
    {
        curMgr = this;
        Transform trf = canvasSetting.transform;
        goTabSys = trf.Find("SettingSys").gameObject;
        goTabId = trf.Find("SettingId").gameObject;
        btnSaveServer = goTabId.transform.Find("btnSave").GetComponent<Button>();
        btnSaveServer.onClick.AddListener(BtnSaveServer);
        trf.Find("btnClose").GetComponent<Button>().onClick.AddListener(CloseSetting);
        canvasSetting.enabled = false;
        // Read once here: the battle asks for it on every hit.
        bTest = ES3.Load<bool>(Global.ES3_TestMod, false);
        InitNotifyToggle("tglNotify", Global.ES3_Notify, NotifyMgr.SetNotifiON);
        InitNotifyToggle("tglNightNotify", Global.ES3_NightNotify, NotifyMgr.SetnightNotifiON);
    }

    /// <summary>
    /// A key that is unset counts as on. The loaded value is shown without firing onValueChanged,
    /// and the listener, added afterwards, saves and applies only later changes.
    /// </summary>
    void InitNotifyToggle(string strname, string strkey, Action<bool> actionset)
    {
        bool bon = ES3.Load<bool>(strkey, true);
        actionset(bon);
        Toggle tgl = goTabSys.transform.Find(strname).GetComponent<Toggle>();
        tgl.SetIsOnWithoutNotify(bon);
        tgl.onValueChanged.AddListener(b =>
        {
            ES3.Save(strkey, b);
            actionset(b);
        });
    }

    /// <summary>
    /// Works without the setting screen.
    /// </summary>
    public static void SLoadSettingSound()
    {
        // When a key is unset, music is on and both volumes are 1.
        bool bbgm = ES3.Load<bool>(Global.ES3_Bgm, true);
        float fbgmvol = ES3.Load<float>(Global.ES3_BgmVol, 1f);
        float fefcvol = ES3.Load<float>(Global.ES3_EfcVol, 1f);
        SoundMgr.SSetSound(bbgm, fbgmvol, fefcvol);
    }

    public static bool SGetTest()
    {
        if (curMgr != null)
            return curMgr.bTest;
        // With no live instance, the flag is read from ES3 on each call, false when unset.
        return ES3.Load<bool>(Global.ES3_TestMod, false);
    }

    public static void SMoveSetting(eEventMoveType content)
    {
        if (curMgr != null)
            curMgr.OpenSetting(content);
    }

    void OpenSetting(eEventMoveType content)
    {
        // Every move type except SettingId opens the system tab.
        goTabSys.SetActive(content != eEventMoveType.SettingId);
        goTabId.SetActive(content == eEventMoveType.SettingId);
        canvasSetting.enabled = true;
    }

    public void CloseSetting()
    {
        canvasSetting.enabled = false;
        SoundMgr.PlaySfx(SoundName.BtnPress);
    }

    /// <summary>
    /// The button stays locked until SingleMgr reports the result through SSaveSucc or SSaveFail.
    /// </summary>
    public void BtnSaveServer()
    {
        SoundMgr.PlaySfx(SoundName.BtnPress);
        btnSaveServer.interactable = false;
        SingleMgr.SaveDataSetting();
    }

    public static void SSaveSucc()
    {
        if (curMgr != null)
            curMgr.btnSaveServer.interactable = true;
        // The toast is shown even when no instance is live.
        SingleMgr.OpenToast(LocalizationText.GetText(Global.STR_Saved));
    }

    /// <summary>
    /// The server error itself was already shown by SvConnectManager; here the button is freed so
    /// the save can be tried again.
    /// </summary>
    public static void SSaveFail()
    {
        if (curMgr != null)
            curMgr.btnSaveServer.interactable = true;
    }
}

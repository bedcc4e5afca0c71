using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The ads SDK. One manager lives for the whole run, made on first use; the SDK is started once.
/// </summary>
public class AdsMgr : MonoBehaviour
{
    private static AdsMgr curMgr;

    bool bInitStarted = false;
    bool bSdkAnswered = false;
    bool bReady = false;

    static AdsMgr Mgr
    {
        get
        {
            if (curMgr == null)
            {
                GameObject obj = new GameObject("AdsMgr");
                DontDestroyOnLoad(obj);
                obj.AddComponent<AdsMgr>();
            }
            return curMgr;
        }
    }

    void Awake()
    {
        curMgr = this;
    }

    public static void SInit()
    {
        Mgr.Init();
    }

    void Init()
    {
        if (bInitStarted)
            return;
        bInitStarted = true;
        StartCoroutine(InitSdk());
    }

    /// <summary>
    /// The SDK may answer on its own thread, so the answer only sets a flag that this coroutine
    /// waits for.
    /// </summary>
    IEnumerator InitSdk()
    {
        MobileAds.Initialize(status => bSdkAnswered = true);
        yield return new WaitUntil(() => bSdkAnswered);
        bReady = true;
        Debug.Log("AdsMgr - SDK ready");
    }

    /// <summary>
    /// Stops a start still waiting for the SDK (the session is ending); a later SInit starts again.
    /// </summary>
    public static void SForceStopCoroutines()
    {
        if (curMgr == null)
            return;
        curMgr.StopAllCoroutines();
        if (!curMgr.bReady)
            curMgr.bInitStarted = false;
    }
}

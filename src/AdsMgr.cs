using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The ads SDK. One manager lives for the whole run, made on first use; the SDK is started once.
/// </summary>
public class AdsMgr : Singleton<AdsMgr>
{
    bool bInitStarted = false;
    bool bSdkAnswered = false;
    bool bReady = false;

    public static void SInit()
    {
        Instance.Init();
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
        if (IsNull())
            return;
        Instance.StopAllCoroutines();
        if (!Instance.bReady)
            Instance.bInitStarted = false;
    }
}

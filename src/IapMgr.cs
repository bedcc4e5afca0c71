using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app billing service. One manager lives for the whole run, made on first use; the store
/// is started once, with a few retries if it fails. Goods bought are granted by the game server,
/// never here.
/// </summary>
public class IapMgr : MonoBehaviour, IStoreListener
{
    private static IapMgr curMgr;

    const int I_InitTry = 3;
    const float F_InitRetrySec = 5f;

    IStoreController storeController;
    bool bInitStarted = false;
    bool bWaitStore = false;

    static IapMgr Mgr
    {
        get
        {
            if (curMgr == null)
            {
                GameObject obj = new GameObject("IapMgr");
                DontDestroyOnLoad(obj);
                obj.AddComponent<IapMgr>();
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
        StartCoroutine(InitStore());
    }

    IEnumerator InitStore()
    {
        for (int i = 0; i < I_InitTry && storeController == null; i++)
        {
            if (i > 0)
                yield return YieldInstructionCache.WaitForSeconds(F_InitRetrySec);

            bWaitStore = true;
            UnityPurchasing.Initialize(this, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()));
            yield return new WaitUntil(() => !bWaitStore);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        bWaitStore = false;
        Debug.Log("IapMgr - store ready");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        bWaitStore = false;
        Debug.LogWarning(FormatString.CombineAllString("IapMgr - store failed: ", error.ToString()));
    }

    /// <summary>
    /// Stops a start still waiting for the store (the session is ending); a later SInit starts
    /// again.
    /// </summary>
    public static void SForceStopCoroutines()
    {
        if (curMgr == null)
            return;
        curMgr.StopAllCoroutines();
        if (curMgr.storeController == null)
            curMgr.bInitStarted = false;
    }
}

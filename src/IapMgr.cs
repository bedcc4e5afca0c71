using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app billing service. One manager lives for the whole run, made on first use; the store
/// is started once. Goods bought are granted by the game server, never here.
/// </summary>
public class IapMgr : Singleton<IapMgr>, IStoreListener
{
    IStoreController storeController;
    bool bInitStarted = false;

    public static void SInit()
    {
        Instance.Init();
    }

    void Init()
    {
        if (bInitStarted)
            return;
        bInitStarted = true;
        UnityPurchasing.Initialize(this, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        Debug.Log("IapMgr - store ready");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning(FormatString.CombineAllString("IapMgr - store failed: ", error.ToString()));
    }

    /// <summary>
    /// Stops a start still waiting for the store (the session is ending); a later SInit starts
    /// again.
    /// </summary>
    public static void SForceStopCoroutines()
    {
        if (IsNull())
            return;
        Instance.StopAllCoroutines();
        if (Instance.storeController == null)
            Instance.bInitStarted = false;
    }
}

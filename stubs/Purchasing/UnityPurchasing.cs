// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that answers unpaid. The store
// initializes on a later frame with no products; nothing is ever bought, so no purchase is reported.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }
    public interface IStoreController { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
    }

    public static class UnityPurchasing
    {
        sealed class StoreController : IStoreController { }
        sealed class ExtensionProvider : IExtensionProvider { }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            EngineLoop.Post(() => listener.OnInitialized(new StoreController(), new ExtensionProvider()));
        }
    }
}

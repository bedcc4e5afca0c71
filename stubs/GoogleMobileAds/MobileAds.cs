// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): plain, shows nothing. Initialize
// answers at once with an empty status; no ad is ever loaded or shown.
using System;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus { }

    public static class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            initCompleteAction?.Invoke(new InitializationStatus());
        }
    }
}

// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): plain, shows nothing. The game's
// code only imports the namespace so far; a namespace needs a type to exist, hence this empty class.
namespace GoogleMobileAds.Api
{
    public static class MobileAds { }
}

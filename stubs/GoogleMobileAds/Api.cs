// Stand-in for the ad plugin: empty types that its interfaces name; no member is called.
namespace GoogleMobileAds.Api {
    public class AdRequest { }

    public class AdFailedToLoadEventArgs { }

    public class CustomNativeEventArgs { }
}

/*
 * Native ad types; only CustomTemplate, valued zero, is defined here.
 */
namespace GoogleMobileAds.Api {
    public enum NativeAdType {
        CustomTemplate = 0
    }
}

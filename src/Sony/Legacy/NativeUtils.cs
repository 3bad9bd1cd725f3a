using System;
using System.Globalization;

namespace Sony {
    // The device facts the data collection sends along: the advertising id and the country of the device's locale.
    public static class NativeUtils {
        // No advertising service on this device: the zeroed id that a device with ad tracking limited gives.
        private const string NO_ADVERTISING_ID = "00000000-0000-0000-0000-000000000000";

        public static void GetAdvertisingID(Action<string> callback) {
            callback(NO_ADVERTISING_ID);
        }

        // Empty when the device's locale names no country.
        public static void GetLocaleCountry(Action<string> callback) {
            string locale = CultureInfo.CurrentCulture.Name;
            string country = string.Empty;
            if (locale.Contains("-")) {
                try {
                    country = new RegionInfo(locale).TwoLetterISORegionName;
                }
                catch (ArgumentException) {
                }
            }
            callback(country);
        }
    }
}

/*
 * Decides whether a user counts as a minor for data collection, using a per-country table of
 * consent ages and falling back to age 13 for any country not in the table.
 */
using System.Collections.Generic;
using UnityEngine;

//! Resources
// https://www.isdatacomply.com/gdpr_privacy_age_of_consent_16/
//
//! Compliance
// https://developers.google.com/mobile-ads-sdk/docs/admob/child-directed?sdk=ad_manager_ads#unity
// https://support.google.com/admob/answer/2943350?co=GENIE.Platform%3DDesktop&hl=en

namespace Sony {
    public class CoppaGdprCompliance {
        //! EU Minor age requirements supplied GDPR directive
        private static readonly Dictionary<string, int> m_minorAgeEUCountries = new Dictionary<string, int> {
            { "BE", 13 }, { "BG", 14 }, { "HR", 16 }, { "CY", 14 }, { "DK", 13 }, { "DE", 16 }, { "FI", 13 }, { "FR", 15 },
            { "GR", 15 }, { "GB", 13 }, { "HU", 16 }, { "IE", 16 }, { "IT", 14 }, { "LV", 13 }, { "LT", 14 }, { "LU", 16 },
            { "MT", 13 }, { "NL", 16 }, { "AT", 14 }, { "PL", 13 }, { "PT", 13 }, { "RO", 16 }, { "SI", 15 }, { "SK", 16 },
            { "ES", 14 }, { "CZ", 15 }, { "SE", 13 }, { "EE", 13 }, { "IS", 13 }, { "LI", 16 }, { "NO", 13 }, { "CH", 13 }
        };

        /// <summary>
        /// Returns true when age is strictly below the threshold. For "FR" (15), age 14 is a minor
        /// and 15 is not. A null country becomes "??", which is not a key, so the 13 rule applies.
        /// </summary>
        public static bool IsMinor(int age, string country) {
            country = country ?? "??";

            if (m_minorAgeEUCountries.ContainsKey(country)) {
                return age < m_minorAgeEUCountries[country];
            }

            //! The age of 13 is COPPA compliance (U.S. FTC data privacy mandate)
            return age < 13;
        }
    }
}

/*
 * A singleton component that builds analytics events about the player, encrypts each one and hands
 * it to an EventStore on the same GameObject, which persists and uploads it. Awake claims the
 * singleton and starts the native lookups of the advertising ID and the country. Init then
 * supplies the player and app details, picks the endpoint and queues a sessionStart event. Each
 * Track method fills a dictionary through AddStandardPayload, adds its own fields and passes it to
 * FinalizeEvent, which serializes it to JSON, AES-encrypts it and wraps it in a versioned
 * envelope. PlayerPrefs flags stop install, age and FTUE-step events from being sent more than
 * once per device.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using OpenCoding.Core;

namespace Sony {
    public class DataCollection : MonoBehaviour {
        /// <summary>
        /// Set by the first Awake. Every static method dereferences it, so this component must
        /// already be awake in the scene before any of them is called.
        /// </summary>
        private static DataCollection instance = null;
        private EventStore eventStore;
        private STAGE stage;
        private string appName;
        private string appVersion;
        private string playerId;
        /// <summary>
        /// This field and country are filled only by the NativeUtils callbacks started in Awake.
        /// Until a callback runs, the field stays null and is sent as null.
        /// </summary>
        private string advertisingId;
        private string country;
        public bool loggingEnabled = false;

        /// <summary>
        /// ToString() writes these names into the eventName field, so renaming a member changes the
        /// value that is sent.
        /// </summary>
        private enum EventName { sessionStart, attribution, facebookConnected, userInfo, purchase, ftue }

        /// <summary>
        /// AddStandardPayload fills the first ten members for every event. Each Track method adds
        /// only the remaining fields that apply to it.
        /// </summary>
        public enum EventFields {
            eventUUID, timestamp, userID, eventName, appName, appVersion,
            deviceModel, deviceOS, country, advertisingID, firstName, lastName, email, isMinor, installAttribution,
            productID, productPrice, productCurrency, ftueStep
        };

        //!--- Event Fields ---!//
        private const string encryptionVersion = "v1"; // Keep track of which version of encryption was used

        //!--- PlayerPrefs Keys ---!//
        public const string prefsKeyInstall = "SONYDATA_INSTALL";
        public const string prefsKeyFbConnected = "SONYDATA_FBCONNECTED";
        public const string prefsKeyAge = "SONYDATA_AGE";
        /// <summary>
        /// Used as a prefix: TrackFtueProgress appends the step number, so step 3 is flagged under
        /// SONYDATA_FTUE3.
        /// </summary>
        public const string prefsKeyFTUE = "SONYDATA_FTUE";

        //!--- Data Configs ---!//
        private const string key = "REPLACE_WITH_KEY";
        /// <summary>
        /// Init appends "userdb-test" or "userdb" to this base URL.
        /// </summary>
        private const string serviceEndpoint = "https://events.example/prod/";

        /// <summary>
        /// Set in Awake rather than Init, so it only shows that the singleton exists, not that
        /// player details have been supplied.
        /// </summary>
        public static bool IsInitialized;

        public enum STAGE { DEV, PROD };

        /// <summary>
        /// A second copy destroys its own GameObject and returns early, which leaves the first
        /// instance and its EventStore untouched. The surviving instance is kept across scene
        /// loads.
        /// </summary>
        private void Awake() {
            if (instance != null) {
                Destroy(gameObject);

                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            IsInitialized = true;

            NativeUtils.GetAdvertisingID(delegate (string x) {
                advertisingId = x;
            });
            NativeUtils.GetLocaleCountry(delegate (string x) {
                country = x;
            });

            // Init calls into this store, so the EventStore must sit on the same GameObject. A
            // missing one is only logged here.
            eventStore = GetComponent<EventStore>();

            if(eventStore == null) {
                Debug.LogError("[SELRONEX PII]\nMissing EventStore component on gameobject.");
            }
        }

        /// <summary>
        /// Empty arguments are only logged here. It is AddStandardPayload that later refuses to
        /// build events without them. Each call queues another sessionStart, so calling Init twice
        /// records two session starts.
        /// </summary>
        public static void Init(string playerId, string appName, string appVersion, STAGE stage) {
            if(string.IsNullOrEmpty(playerId) || string.IsNullOrEmpty(appName) || string.IsNullOrEmpty(appVersion)) {
                Debug.LogError("[SELRONEX PII]\nRequired parameter(s) for Init() are null or empty. Please assign values.");
            }

            instance.playerId = playerId;
            instance.appName = appName;
            instance.appVersion = appVersion;
            instance.stage = stage;

            if(instance.loggingEnabled == true) {
                Debug.Log("[SELRONEX PII]\nInitializing with the following parameters:" +
                          "\nplayerID:\t\t" + instance.playerId +
                          "\nappName:\t" + instance.appName +
                          "\nappVersion:\t" + instance.appVersion +
                          "\nstage:\t\t" + instance.stage +
                          "\nadvertisingID:\t" + instance.advertisingId);
            }

            //! We handle the string URL concatenations here opposed to 'insert the correct value in the inspector' to make sure we never send DEV calls to PROD
            if(stage == STAGE.DEV) {
                instance.eventStore.Init("SELRONEX_PII_EVENT_STORE", serviceEndpoint + "userdb-test");
            } else {
                instance.eventStore.Init("SELRONEX_PII_EVENT_STORE", serviceEndpoint + "userdb");
            }

            //! Triggers - (Auto)
            TrackSessionStart();
        }

        /// <summary>
        /// Adds the standard fields to a dictionary built by the caller and uses the userInfo event
        /// name. If the caller already set any standard field, Dictionary.Add throws.
        /// </summary>
        private static void TrackCustomPayload(Dictionary<DataCollection.EventFields, string> eventData) {
            if (!instance.AddStandardPayload(ref eventData, EventName.userInfo)) return;

            instance.FinalizeEvent(eventData);
        }

        private static void TrackSessionStart() {
            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();

            if (!instance.AddStandardPayload(ref eventData, EventName.sessionStart)) return;

            instance.FinalizeEvent(eventData);
        }

        /// <summary>
        /// Sends at most once per device. The flag is written only after the event is queued, so if
        /// Init has not run, the call sends nothing, leaves the flag unset, and a later call can
        /// still send.
        /// </summary>
        public static void TrackAppInstall(string attribution) {
            if(PlayerPrefs.HasKey(prefsKeyInstall)) {
                if(instance.loggingEnabled == true) {
                    Debug.LogWarning("[SELRONEX PII]\nAttempted to collect install information when already previously collected.");
                }

                return;
            }

            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();
            if (!instance.AddStandardPayload(ref eventData, EventName.attribution)) return;

            eventData.Add(EventFields.installAttribution, attribution);
            instance.FinalizeEvent(eventData);

            PlayerPrefs.SetInt(prefsKeyInstall, 1);
        }

        /// <summary>
        /// Sends only the derived isMinor flag, never the age itself. For example, age 14 with
        /// country "DE" gives "True". The country is whatever the locale callback stored, and a
        /// null country falls back to the 13 rule.
        /// </summary>
        public static void TrackUserAge(int age) {
            if (PlayerPrefs.HasKey(prefsKeyAge)) {
                if (instance.loggingEnabled == true) {
                    Debug.LogWarning("[SELRONEX PII]\nAttempted to collect age information when already previously collected.");
                }

                return;
            }

            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();
            if (!instance.AddStandardPayload(ref eventData, EventName.userInfo)) return;

            eventData.Add(EventFields.isMinor, CoppaGdprCompliance.IsMinor(age, instance.country).ToString());
            instance.FinalizeEvent(eventData);

            PlayerPrefs.SetInt(prefsKeyAge, 1);
        }

        //! This one will allow you to send data even if you've already sent age info
        public static void TrackUserAge(bool isMinor) {
            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();
            if (!instance.AddStandardPayload(ref eventData, EventName.userInfo)) return;

            eventData.Add(EventFields.isMinor, isMinor.ToString());
            instance.FinalizeEvent(eventData);
        }

        /// <summary>
        /// Unlike the other one-time events, this one is not stopped by its flag. It only warns,
        /// and only when logging is on, then sends again. Null or empty name and email arguments
        /// are left out of the payload rather than sent as blanks.
        /// </summary>
        public static void TrackFacebookConnected(string email = "", string firstName = "", string lastName = "") {
            if(PlayerPrefs.HasKey(prefsKeyFbConnected) && instance.loggingEnabled == true) {
                Debug.LogWarning("[SELRONEX PII]\nFB Connected information has already been tracked. Please do not call this function again unless additional parameters are being supplied.");
            }

            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();
            if (!instance.AddStandardPayload(ref eventData, EventName.facebookConnected)) return;

            if(!string.IsNullOrEmpty(email)) {
                eventData.Add(EventFields.email, email);
            }

            if (!string.IsNullOrEmpty(firstName)) {
                eventData.Add(EventFields.firstName, firstName);
            }

            if (!string.IsNullOrEmpty(lastName)) {
                eventData.Add(EventFields.lastName, lastName);
            }

            instance.FinalizeEvent(eventData);

            PlayerPrefs.SetInt(prefsKeyFbConnected, 1);
        }

        //! Track okay, but avoid use - As of now, no PII specific data is being collected for product IDs/prices/currency.
        //! This was added to facilitate KPI tracking - unknown if we'll need it again. See 'Track' function on purchased events.
        public static void TrackInAppPurchase(string productID, float productPriceLocal, string currencyCode) {
            // This check only warns; a code of any other length is still sent.
            if(currencyCode.Length != 3) {
                Debug.LogWarning("[SELRONEX PII]\nSupplied currencyCode '" + currencyCode + "' must be a 3-letter code.");
            }
            
            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();
            if (!instance.AddStandardPayload(ref eventData, EventName.purchase)) return;

            eventData.Add(EventFields.productID, productID);
            // float.ToString() follows the current culture, so the decimal separator depends on
            // the device locale.
            eventData.Add(EventFields.productPrice, productPriceLocal.ToString());
            eventData.Add(EventFields.productCurrency, currencyCode);

            instance.FinalizeEvent(eventData);
        }

        //! This will record each step as it is complete on first run - it should only be sent once per step
        public static void TrackFtueProgress(int stepNumber) {
            // Each step has its own flag key, so steps can arrive in any order and each is
            // recorded once.
            if (PlayerPrefs.HasKey(DataCollection.prefsKeyFTUE + stepNumber)) return; // Skip this step if we've already done it

            Dictionary<EventFields, string> eventData = new Dictionary<EventFields, string>();
            if (!instance.AddStandardPayload(ref eventData, EventName.ftue)) return;

            eventData.Add(EventFields.ftueStep, stepNumber.ToString());
            instance.FinalizeEvent(eventData);

            //! Record that we've fired off this step previously so we don't do it again
            PlayerPrefs.SetInt(prefsKeyFTUE + stepNumber, 1);
        }

        /// <summary>
        /// Returns false, with the payload untouched, when playerId, appName or appVersion is
        /// missing; callers then drop the event. Otherwise it adds the ten shared fields with
        /// Dictionary.Add, so the payload must not already hold any of them.
        /// </summary>
        private bool AddStandardPayload(ref Dictionary<EventFields, string> payload, EventName eventType) {
            if (string.IsNullOrEmpty(playerId) || string.IsNullOrEmpty(appName) || string.IsNullOrEmpty(appVersion)) {
                Debug.LogError("[SELRONEX PII]\nRequired parameter(s) null or empty. Please assign values with Init() before calling other functions.");
                
                return false;
            }

            // The default Guid format is 32 hex digits plus four dashes, so this leaves 32
            // characters.
            payload.Add(EventFields.eventUUID, Guid.NewGuid().ToString().Replace("-", string.Empty)); // Strip dashes if there are any
            // The default DateTime.ToString() is culture-dependent and carries no zone marker,
            // although the value is in UTC.
            payload.Add(EventFields.timestamp, DateTime.UtcNow.ToString());
            payload.Add(EventFields.userID, playerId);
            payload.Add(EventFields.appName, appName);
            payload.Add(EventFields.appVersion, appVersion);
            payload.Add(EventFields.eventName, eventType.ToString());
            payload.Add(EventFields.advertisingID, advertisingId);
            payload.Add(EventFields.country, country);
            payload.Add(EventFields.deviceModel, SystemInfo.deviceModel);
            payload.Add(EventFields.deviceOS, SystemInfo.operatingSystem);

            return true;
        }

        /// <summary>
        /// The plaintext JSON appears only in the log, and only when loggingEnabled is set. What
        /// gets stored and uploaded is the envelope holding the version tag and the "iv:ciphertext"
        /// string.
        /// </summary>
        private void FinalizeEvent(Dictionary<EventFields, string> payload) {
            string jsonEvent = Json.Serialize(payload);

            if(loggingEnabled == true) {
                Debug.Log("[SELRONEX PII]\nPayload JSON: " + jsonEvent);
            }

            string encrypted = EncryptData(jsonEvent);
            jsonEvent = null;

            // Plain concatenation works here because Base64 text and ':' need no JSON escaping.
            string finishedJson = "{\"ev\":\"" + encryptionVersion + "\",\"data\":\"" + encrypted + "\"}";

            eventStore.Add(finishedJson);
        }

        /// <summary>
        /// Each new AesManaged generates a random IV, so each call gets a fresh one. The IV is sent
        /// in front of the ciphertext, both in Base64 and separated by ':', so a receiver can split
        /// on ':' to decrypt. Padding is the default PKCS7, which always adds at least one byte: 20
        /// plaintext bytes become 32, and 32 become 48.
        /// </summary>
        private string EncryptData(string toEncrypt) {
            AesManaged aes = new AesManaged();
            
            aes.Mode = CipherMode.CBC;
            aes.Key = Encoding.UTF8.GetBytes(key);
            
            var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            byte[] plainBytes = Encoding.UTF8.GetBytes(toEncrypt);
            byte[] encrypted = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

            string encryptedString = Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(encrypted);

            return encryptedString;
        }
    }
}

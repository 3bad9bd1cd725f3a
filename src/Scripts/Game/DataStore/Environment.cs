/*
 * Holds one deployment target's server and third-party service settings as Unity-serialized
 * private fields. Each field is exposed through a read/write property that reads and writes it
 * directly, with no checks. Url is the only derived value: it builds the server address from host,
 * port and subdomain each time it is read, so changes made through the setters show up on the next
 * read.
 */
using System;
using static Sony.DataCollection;
using com.adjust.sdk;

namespace Model {
    /// <summary>
    /// Serializable lets Unity serialize an Environment as part of a containing object, together
    /// with the private fields marked below.
    /// </summary>
    [Serializable]
    public class Environment {
        #region serialization
        /// <summary>
        /// Unity saves and edits private fields tagged SerializeField, while code reaches them only
        /// through the properties below.
        /// </summary>
        [UnityEngine.SerializeField]
        bool active;
        [UnityEngine.SerializeField]
        int  port;
        [UnityEngine.SerializeField]
        string adjustAppToken;
        [UnityEngine.SerializeField]
        AdjustEnvironment adjustEnvironment;
        /// <summary>
        /// STAGE is taken from the statically imported Sony.DataCollection type.
        /// </summary>
        [UnityEngine.SerializeField]
        STAGE sonyEnvironment;
        [UnityEngine.SerializeField]
        string analogApiKey;
        [UnityEngine.SerializeField]
        string analogEndpoint;
        [UnityEngine.SerializeField]
        string name;
        /// <summary>
        /// May contain a {SUBDOMAIN} placeholder, which Url fills in when subdomain is set.
        /// </summary>
        [UnityEngine.SerializeField]
        string host;
        /// <summary>
        /// A null or empty value makes Url build the address from host and port instead of
        /// substituting the placeholder.
        /// </summary>
        [UnityEngine.SerializeField]
        string subdomain;
        [UnityEngine.SerializeField]
        int    swrveAppId;
        [UnityEngine.SerializeField]
        string swrveApiKey;
        [UnityEngine.SerializeField]
        string scrubUrl;
        [UnityEngine.SerializeField]
        string scrubApiKey;
        [UnityEngine.SerializeField]
        string firebaseApiKey;
        [UnityEngine.SerializeField]
        string firebaseMobileSdkAppId;
        [UnityEngine.SerializeField]
        string firebaseProjectNumber;
        [UnityEngine.SerializeField]
        string firebaseUrl;
        [UnityEngine.SerializeField]
        string firebaseStorageBucket;
        #endregion // serialization
        public bool Active {
            get {
                return active;
            }
            set {
                this.active = value;
            }
        }
        /// <summary>
        /// Within this class only Url reads it, and only when no subdomain is set.
        /// </summary>
        public int Port {
            get {
                return port;
            }
            set {
                this.port = value;
            }
        }
        public string AdjustAppToken {
            get {
                return adjustAppToken;
            }
            set {
                this.adjustAppToken = value;
            }
        }
        public AdjustEnvironment AdjustEnvironment {
            get {
                return adjustEnvironment;
            }
            set {
                this.adjustEnvironment = value;
            }
        }

        public STAGE SonyEnvironment {
            get {
                return sonyEnvironment;
            }
            set {
                this.sonyEnvironment = value;
            }
        }
        public string AnalogApiKey {
            get {
                return analogApiKey;
            }
            set {
                this.analogApiKey = value;
            }
        }
        public string AnalogEndpoint {
            get {
                return analogEndpoint;
            }
            set {
                this.analogEndpoint = value;
            }
        }
        public string Name {
            get {
                return name;
            }
            set {
                this.name = value;
            }
        }
        public string Host {
            get {
                return host;
            }
            set {
                this.host = value;
            }
        }
        public string Subdomain {
            get {
                return subdomain;
            }
            set {
                this.subdomain = value;
            }
        }
        /// <summary>
        /// Computed on each read rather than stored, so it always reflects the current host, port
        /// and subdomain.
        /// </summary>
        public string Url {
            get {
                if (String.IsNullOrEmpty(this.Subdomain)) {
                    // 80 and 443 are the standard HTTP and HTTPS ports, so they are left out. A
                    // host H with port 8080 gives "H:8080", and a null host gives ":8080" because
                    // String.Format renders null as empty.
                    return (this.Port == 80 || this.Port == 443) ? host : String.Format("{0}:{1}", host, Port);
                } else {
                    // Port is ignored here. With subdomain "eu", a host "{SUBDOMAIN}.H" becomes
                    // "eu.H", a host without the placeholder comes back unchanged, and a null host
                    // throws.
                    return host.Replace("{SUBDOMAIN}", this.Subdomain);
                }
            }
        }

        public int SwrveAppId {
            get {
                return swrveAppId;
            }
            set {
                this.swrveAppId = value;
            }
        }

        public string SwrveApiKey {
            get {
                return swrveApiKey;
            }
            set {
                this.swrveApiKey = value;
            }
        }

        /// <summary>
        /// The Scrub settings are plain pass-through values, and nothing in this class reads or
        /// checks them.
        /// </summary>
        public string ScrubUrl {
            get {
                return scrubUrl;
            }
            set {
                this.scrubUrl = value;
            }
        }

        public string ScrubApiKey {
            get {
                return scrubApiKey;
            }
            set {
                this.scrubApiKey = value;
            }
        }

        /// <summary>
        /// The Firebase values are kept as separate strings and are never combined or validated
        /// here.
        /// </summary>
        public string FirebaseApiKey {
            get {
                return firebaseApiKey;
            }
            set {
                this.firebaseApiKey = value;
            }
        }

        public string FirebaseMobileSdkAppId {
            get {
                return firebaseMobileSdkAppId;
            }
            set {
                this.firebaseMobileSdkAppId = value;
            }
        }

        public string FirebaseProjectNumber {
            get {
                return firebaseProjectNumber;
            }
            set {
                this.firebaseProjectNumber = value;
            }
        }

        public string FirebaseUrl {
            get {
                return firebaseUrl;
            }
            set {
                this.firebaseUrl = value;
            }
        }

        public string FirebaseStorageBucket {
            get {
                return firebaseStorageBucket;
            }
            set {
                this.firebaseStorageBucket = value;
            }
        }
    }
}

/*
 * Keeps a persistent upload queue of event strings. Add appends an entry and saves the whole list
 * as a single PlayerPrefs string. Init reloads that list and starts a coroutine that, every 30
 * seconds, starts one POST per queued entry. An entry leaves the queue only when its request
 * returns without error, so failed sends stay queued and are tried again on a later pass,
 * including after an app restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Sony {
    public class EventStore : MonoBehaviour {
        //!--- Public/Inspector Fields ---!//
        private string prefsKey;
        private string endpoint;
        public bool loggingEnabled = false;

        //!--- Private Fields ---!//
        private List<string> events;
        /// <summary>
        /// A separator is written after every entry. The envelopes hold only JSON punctuation and
        /// Base64, neither of which contains '|', so splitting recovers each entry intact.
        /// </summary>
        private string[] stringSeparators = new string[] { "|?" };
        private float batchSendDelaySeconds = 30f;

        /// <summary>
        /// Must be called before Add, because the list is created here. Loading from PlayerPrefs
        /// first means events left over from an earlier session get sent again.
        /// </summary>
        public void Init(string prefsKey, string endpoint) {
            this.prefsKey = prefsKey;
            this.endpoint = endpoint;

            events = new List<string>(LoadFromPrefs());

            StartCoroutine(MonitorQueuedEvents());
        }

        public void Add(string json) {
            events.Add(json);
            SaveToPrefs();
        }

        /// <summary>
        /// List.Remove drops only the first matching string.
        /// </summary>
        private void Remove(string key) {
            events.Remove(key);
            SaveToPrefs();
        }

        private IEnumerator MonitorQueuedEvents() {
            while(true) {
                for(int i = 0; i < events.Count; i++) {
                    StartCoroutine(TransmitEvent(events[i]));
                }

                yield return new WaitForSeconds(batchSendDelaySeconds);
            }
        }

        private IEnumerator TransmitEvent(string eventBody) {
            // ASCII is enough here because the envelope holds only Base64 and plain JSON
            // punctuation.
            var encodedBody = System.Text.Encoding.ASCII.GetBytes(eventBody);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            if (loggingEnabled == true) {
                Debug.Log("[SELRONEX PII]\nPII request sent. A receipt log should follow this message.");
            }

            WWW request = new WWW(endpoint, encodedBody, headers);

            yield return request;

            if (request.error == null) {
                if(loggingEnabled == true) {
                    Debug.Log("[SELRONEX PII]\nPII request received. Response: " + request.text);
                }
                
                Remove(eventBody);
            } else {
                Debug.Log("[SELRONEX PII]\nPII request error: " + request.error);
            }
        }

        private void SaveToPrefs() {
            string eventsSavedString = string.Empty;
            for (int i = 0; i < events.Count; i++) {
                eventsSavedString += events[i] + stringSeparators[0];
            }

            PlayerPrefs.SetString(prefsKey, eventsSavedString);
            PlayerPrefs.Save();
        }

        private string[] LoadFromPrefs() {
            string prefsString = PlayerPrefs.GetString(prefsKey);

            // An unset key yields an empty string, which gives an empty queue. RemoveEmptyEntries
            // also drops the empty piece after the trailing separator.
            return prefsString.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}

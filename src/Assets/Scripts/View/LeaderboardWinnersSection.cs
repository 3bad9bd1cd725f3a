/*
 * Maps a fixed, serialized list of winner slots onto leaderboard entries, pairing slot i with
 * entry i and reward i. Initialize must be called once before Refresh so that each slot has its
 * avatar.
 */
using System.Collections.Generic;
using UnityEngine;
using View;

namespace View {
    public class LeaderboardWinnersSection : MonoBehaviour {
        [SerializeField]
        private List<LeaderboardWinner> winners;
        
        public int Count {
            get {
                return this.winners.Count;
            }
        }
        
        public void Initialize() {
            this.winners.ForEach(delegate(LeaderboardWinner winner) {
                winner.Initialize();
            });
        }
        
        public void Refresh(Model.Leaderboard leaderboard, List<LeaderboardEntry.Data> entries, LeaderboardView.LeaderboardType leaderboardType) {
            for (int i = 0; i < this.winners.Count; i++) {
                // Slots beyond the entry count are hidden. With 3 slots and 2 entries, slot 2 is
                // hidden, and any entries past the slot count are ignored.
                bool entryExists = i < entries.Count;
                this.winners[i].gameObject.SetActive(entryExists);
                if (entryExists) {
                    // If there are fewer rewards than entries, the extra winners get a null
                    // reward, which hides their reward display.
                    Model.ItemAmount reward = (leaderboard.Rewards.Length > i) ? leaderboard.Rewards[i].ItemAmount : null;
                    this.winners[i].Refresh(reward, entries[i], leaderboardType);
                }
            }
        }
    }
}

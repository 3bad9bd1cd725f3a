/*
 * Counts gift boxes opened and keeps the forced draws still owed to the player, both as entries in
 * one persisted string collection. Owed draws are stored by reference, and the count as a single
 * entry made of BOXES_OPENED_PREFIX and the number, which Load parses back.
 * GetForcedDrawsForNextBox returns the owed draws plus those set for the next box number. After an
 * open, RecordBoxOpen is given the draws still not granted and updates the owed set and the count
 * in one transaction. Tracking stops after MAX_TO_TRACK boxes, and both methods do nothing before
 * Load.
 */
using System;
using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// It is expected that only one box can be opened at any one time.
    /// </summary>
    public static class GiftBoxForcedDrawTracker
    {
        /// <summary>
        /// Once BoxesOpened reaches this count, no more draws are returned and no more opens are
        /// recorded.
        /// </summary>
        public const int MAX_TO_TRACK = 1000;

        private const string BOXES_OPENED_PREFIX = "boxes_opened_";
        private static PlayerDataStringCollection trackingData;

        public static bool Loaded { get; private set; }
        public static int BoxesOpened { get; private set; }

        public static void Load(bool force = false)
        {
            if (Loaded && !force)
            {
                return;
            }

            trackingData = new PlayerDataStringCollection("forced_draw_tracking", -1);

            // An entry with the prefix whose suffix parses as an integer raises BoxesOpened to the
            // largest such number; other entries are draw references.
            foreach (string entry in trackingData)
            {
                int boxesOpenedParsed;
                if (entry.StartsWith(BOXES_OPENED_PREFIX) && int.TryParse(entry.Substring(BOXES_OPENED_PREFIX.Length), out boxesOpenedParsed))
                {
                    BoxesOpened = Math.Max(BoxesOpened, boxesOpenedParsed);
                }
            }

            Loaded = true;
        }

        public static void Unload()
        {
            trackingData = null;
            Loaded = false;
        }
        //call when you open a giftbox so we can keep track of the forced draws
        public static void RecordBoxOpen(List<GiftBoxForcedDraw> remainingForcedDraws)
        {
            if (BoxesOpened >= MAX_TO_TRACK || !Loaded)
            {
                return;
            }

            // With owed {A, B} and remaining {B, C}, A counts as granted and is removed, and C is
            // added as newly owed.
            List<GiftBoxForcedDraw> ungrantedForcedDraws = GetUngrantedForcedDraws();
            List<GiftBoxForcedDraw> grantedForcedDraws = ungrantedForcedDraws.FindAll(forcedDraw => !remainingForcedDraws.Contains(forcedDraw));
            List<GiftBoxForcedDraw> newUngrantedForcedDraws = remainingForcedDraws.FindAll(forcedDraw => !ungrantedForcedDraws.Contains(forcedDraw));

            using (var transaction = new Transaction())
            {
                grantedForcedDraws.ForEach(RemoveUngranted);
                newUngrantedForcedDraws.ForEach(AddUngranted);

                // The count entry is replaced rather than appended, so boxes_opened_4 becomes
                // boxes_opened_5.
                trackingData.Remove(BOXES_OPENED_PREFIX + BoxesOpened);
                BoxesOpened++;
                trackingData.Add(BOXES_OPENED_PREFIX + BoxesOpened);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Replaces every count entry with a single one for count. It needs Load first because it
        /// uses trackingData.
        /// </summary>
        public static void HardSetBoxesOpened(int count)
        {
            BoxesOpened = count;

            List<string> boxesOpenedEntries = trackingData.AsList().FindAll(entry => entry.StartsWith(BOXES_OPENED_PREFIX));
            using (var transaction = new Transaction())
            {

                foreach (string entry in boxesOpenedEntries)
                {
                    trackingData.Remove(entry);
                }

                trackingData.Add(BOXES_OPENED_PREFIX + BoxesOpened);
                transaction.Commit();
            }
        }

        public static List<GiftBoxForcedDraw> GetForcedDrawsForNextBox()
        {
            if (BoxesOpened >= MAX_TO_TRACK || !Loaded || !ABTests.IsActive("rigged_boxes"))
            {
                return new List<GiftBoxForcedDraw>();
            }

            List<GiftBoxForcedDraw> result = GetUngrantedForcedDraws();
            // Adds draws whose BoxCount equals the next box number, so BoxCount 5 when 4 boxes
            // have been opened.
            result.AddRange(GiftBoxForcedDrawStore.All(forcedDraw => forcedDraw.BoxCount == BoxesOpened + 1));

            return result;
        }

        /// <summary>
        /// Clears the owed draws as well as the count.
        /// </summary>
        public static void Reset()
        {
            trackingData.Clear();
            BoxesOpened = 0;
        }

        /// <summary>
        /// Looks up every entry as a forced draw reference; entries the store does not resolve are
        /// skipped.
        /// </summary>
        private static List<GiftBoxForcedDraw> GetUngrantedForcedDraws()
        {
            var result = new List<GiftBoxForcedDraw>();
            foreach (string cardRef in trackingData)
            {
                GiftBoxForcedDraw giftBoxForcedDraw = GiftBoxForcedDrawStore.Get(cardRef);
                if (giftBoxForcedDraw != null)
                {
                    result.Add(giftBoxForcedDraw);
                }
            }

            return result;
        }

        private static void RemoveUngranted(GiftBoxForcedDraw forcedDraw)
        {
            trackingData.Remove(forcedDraw.Reference);
        }

        private static void AddUngranted(GiftBoxForcedDraw forcedDraw)
        {
            trackingData.Add(forcedDraw.Reference);
        }
    }
}

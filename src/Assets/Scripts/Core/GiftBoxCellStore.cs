/*
 * Keeps the player's four gift box cells in memory under fixed references, loading saved cells on
 * Load and creating and persisting any that are missing, so each reference has a cell afterwards.
 * Load must run before the other members because they read the dictionary it builds.
 */
using System;
using System.Collections.Generic;
using Model;

public static class GiftBoxCellStore
{
    private static readonly List<string> References = new List<string>() {
        "gift_box_cell0",
        "gift_box_cell1",
        "gift_box_cell2",
        "gift_box_cell3",
    };

    private static Dictionary<string, GiftBoxCell> cells;

    public static bool Loaded { get; private set; }

    /// <summary>
    /// Checks cells in References order and returns the first active one; Get creates any missing
    /// cell along the way.
    /// </summary>
    public static GiftBoxCell Active {
        get {
            foreach (var reference in References) {
                var cell = Get(reference);
                if (cell.GetBoxCellState() == GiftBoxCell.GiftBoxCellStates.Active) {
                    return cell;
                }
            }
            return null;
        }
    }

    public static bool AnyFreeCells {
        get {
            return All().Contains((cell) => cell.IsEmpty);
        }
    }

    /// <summary>
    /// Only clears the flag; the cached cells stay until the next Load rebuilds them.
    /// </summary>
    public static void Unload() {
        Loaded = false;
    }

    public static void Load(bool force = false)
    {
        if (Loaded && !force) {
            return;
        }

        Loaded = true;
        cells = new Dictionary<string, GiftBoxCell>();
        GiftBoxStore.Load(force);
        Database.Load();
        foreach (var mail in PlayerData.ReadAllFromDB<GiftBoxCell>()) {
            // A saved cell is kept only if it holds no gift box or its gift box still exists in
            // GiftBoxStore, and only if its reference is one of the four known ones; the rest are
            // left out of memory, not deleted.
            if (mail.GiftBoxReference == null || GiftBoxStore.Get(mail.GiftBoxReference) != null)
            {
                if (References.Contains(mail.Reference))
                {
                    cells.Add(mail.Reference, mail);
                }
            }
        }

        // Fills gaps left by dropped or never-saved cells, writing a fresh record for each.
        foreach (var cell in References)
        {
            Get(cell);
        }
    }

    public static List<GiftBoxCell> All() {
        return new List<GiftBoxCell>(cells.Values);
    }

    public static GiftBoxCell Get(string reference)
    {
        if (cells.ContainsKey(reference))
        {
            return cells[reference];
        }
        var newRecord = new GiftBoxCell(reference);
        newRecord.Write(true);
        cells.Add(reference, newRecord);
        return newRecord;
    }

    public static bool UpdateGrantedGiftboxStatusAndAssignBoxToCell(string giftBoxReference, string stageReference, string matchId) {
        bool giftBoxAssigned = false;
        foreach (var playerCell in cells.Values) {
            // Only the first empty cell in dictionary enumeration order receives the box, and
            // every other cell has JustRewarded cleared; a null reference assigns nothing and
            // returns false.
            if (playerCell.IsEmpty && !giftBoxAssigned && giftBoxReference != null) {
                playerCell.JustRewarded = true;
                giftBoxAssigned = true;
                playerCell.SetGiftBox(giftBoxReference, stageReference, matchId);
            }
            else
            {
                playerCell.JustRewarded = false;
            }
        }
        return giftBoxAssigned;
    }

    // count the gift box cells whose giftBoxRef matches
    public static int GetCount(string giftBoxReference)
    {
        return All().FindAll(cell => cell.GiftBoxReference == giftBoxReference).Count;
    }

    public static bool HasActiveCell() {
        return Active != null;
    }
}

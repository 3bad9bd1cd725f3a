/*
 * Asks every stored offer to prepare its content.
 */
using UnityEngine;
using System.Linq;

using Model;

public class OfferHelper {
    public static void PrepareAllContentForOffers() {
        OfferStore.All().ForEach(o => {
            o.PrepareContent();
        });
    }

}

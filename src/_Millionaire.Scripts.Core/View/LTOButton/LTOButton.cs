/*
 * Runs a countdown for the first active offer while enabled and stops it on disable; the delegate
 * falls back to zero once no offer is active.
 */
using System;
using UnityEngine;
using View;

public class LTOButton : MonoBehaviour
{
    [SerializeField] private SimpleClock timer;

    private void OnEnable()
    {
        if (OfferManager.HasActiveOffer)
        {
            timer.Initialize(() => OfferManager.HasActiveOffer ? OfferManager.CurrentlyActiveOffers[0].TimeRemaining : TimeSpan.Zero);
            timer.StartTicking();
        }
    }

    private void OnDisable()
    {
        timer.StopTicking();
    }
}

/*
 * Shows limited-time offers as panels in a carousel, one panel per offer, then selects the focused
 * offer and logs its appearance. Every panel and the close/back button dismiss the modal and then
 * run the same close action.
 */
using System.Collections.Generic;
using View;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using Model;

public class LTOModal: GenericModal {
  public struct Data {
    public readonly List<PlayerOffer> PlayerOffers;
    public readonly PlayerOffer OfferToFocus;
    public readonly string ActivationSource; // @see LtoActivationSources

    public Data(List<PlayerOffer> playerOffers, string source, PlayerOffer offerToFocus=null) {
      PlayerOffers = playerOffers;
      ActivationSource = source;
      OfferToFocus = offerToFocus;
    }
  }

  [SerializeField] GenericCarousel panelCarousel;
  [SerializeField] MultiPrefabInstantiator panelInstantiator;

  private Data data;
  private List<LTOPanel> panelList;

  public void Initialize(Data data, UnityAction closeAction) {
    this.data = data;

    SetCloseAndBackButtonAction(delegate { Dismiss(closeAction); });

    // The offer list must not be empty, because the chosen index is read right after this; without
    // a matching focus offer the index is 0.
    int idx = GetIdxOfOfferToFocus();
    CreateLTOPanels(idx, closeAction);

    var playerOffer = data.PlayerOffers[idx];
    MillionaireLogger.Instance.LTOModalAppear(playerOffer, data.ActivationSource, playerOffer.Trigger);
  }

  private void CreateLTOPanels(int focusIdx, UnityAction closeAction) {
    // Destroying the old panels and clearing the list stops a repeated Initialize from stacking
    // panels.
    panelInstantiator.DestroyAllObjects();
    if (panelList != null) panelList.Clear();
    else panelList = new List<LTOPanel>();

    for (int i = 0; i < data.PlayerOffers.Count; ++i) {
      var playerOffer = data.PlayerOffers[i];

      var panel = panelInstantiator.InstantiateOneOfMany<LTOPanel>();
      panel.Initialize(playerOffer, data.ActivationSource, delegate { Dismiss(closeAction); });

      panelList.Add(panel);
    }

    panelCarousel.Initialize(panelList.Map(s => s.gameObject));
    panelCarousel.SelectCarouselItem(focusIdx, false);
  }

  private int GetIdxOfOfferToFocus() {
    var idx = 0;
    // An offer that is not in the list falls back to the first panel instead of the -1 that
    // FindIndex would return.
    if (data.OfferToFocus != null && data.PlayerOffers.Contains(data.OfferToFocus)) {
      idx = data.PlayerOffers.FindIndex(po => po == data.OfferToFocus);
    }
    return idx;
  }
}

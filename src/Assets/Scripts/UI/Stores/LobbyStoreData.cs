/*
 * Carries only the reference of the item to scroll the lobby store to.
 */
using UnityEngine;
using UnityEngine.Events;

using PromotionStock = System.Collections.Generic.Dictionary<string, string>;

public struct LobbyStoreData
{
  public readonly string ItemReferenceToScrollTo;

  public LobbyStoreData(string itemReferenceToScrollTo)
  {
    ItemReferenceToScrollTo = itemReferenceToScrollTo;
  }
}

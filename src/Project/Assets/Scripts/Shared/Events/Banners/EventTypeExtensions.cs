using System;
using Model;

// What an event's type (IEvent.Type: a CollectionEvent.Types or a FlashEvent.Types) allows on its banner.
public static class EventTypeExtensions
{
    // Collection events keep progress and rewards to claim (or a shop's stock): their banner may show the badge.
    public static bool supportsOffers(this Enum type)
    {
        return type is CollectionEvent.Types && (CollectionEvent.Types)type != CollectionEvent.Types.None;
    }

    // Only the shop event sells items.
    public static bool supportsShopItems(this Enum type)
    {
        return type is CollectionEvent.Types && (CollectionEvent.Types)type == CollectionEvent.Types.Shop;
    }
}

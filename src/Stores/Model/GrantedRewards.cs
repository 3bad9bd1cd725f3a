/// <summary>
/// Collects what a grant gave the player: base item amounts, optional random-card and gift-box
/// reward sets, and a streak bonus. It also tracks how much of each item has been animated on
/// screen. Results merge with Append or are filtered by item type with Without.
/// PrepareForAnimations captures the combined totals in a tracker that GetLeftToAnimate and
/// RecordAnimated read, so it (directly or through InheritAnimatedRewardsTracker) must run before
/// either of them.
/// </summary>
public class GrantedRewards
{
    public Model.GrantedItems GrantedItems { get; private set; }
    
    public GiftBoxRewards RandomCardRewards { get; private set; }
    public GiftBoxRewards GiftBoxRewards { get; private set; }
    public Model.GiftBoxStreakBonus GiftBoxStreakBonus { get; private set; }
    
    public bool IsEmpty
    {
        get
        {
            // Counts as empty when there are no base items and each optional reward set is missing
            // or has Count zero; the streak bonus is not considered.
            return GrantedItems.IsEmpty &&
                (RandomCardRewards == null || RandomCardRewards.Count == 0) &&
                (GiftBoxRewards == null || GiftBoxRewards.Count == 0);
        }
    }

    public Model.ItemAmounts AllItemsGranted
    {
        get
        {
            // Sums the base, gift-box and random-card totals; a missing set adds nothing.
            var itemAmounts = GrantedItems.Total;
            if (GiftBoxRewards != null)
            {
                itemAmounts.AddItemAmounts(GiftBoxRewards.Total);
            }
            if (RandomCardRewards != null)
            {
                itemAmounts.AddItemAmounts(RandomCardRewards.Total);
            }
            return itemAmounts;
        }
    }

    private AnimatedRewardsTracker tracker;

    public GrantedRewards()
    {
        GrantedItems = new Model.GrantedItems();
    }
    public GrantedRewards(Model.ItemAmounts allRewards,
                          GiftBoxRewards randomCardRewards = null,
                          GiftBoxRewards giftBoxRewards = null)
    {
        GrantedItems = new Model.GrantedItems(allRewards);
        RandomCardRewards = randomCardRewards;
        GiftBoxRewards = giftBoxRewards;
    }

    public void PrepareForAnimations()
    {
        // The tracker is built only on the first call, from AllItemsGranted as it stands then;
        // later calls keep that tracker.
        if (tracker == null)
        {
            tracker = new AnimatedRewardsTracker(AllItemsGranted);
        }
    }

    public void Append(GrantedRewards otherGrantedRewards)
    {
        if (otherGrantedRewards == null)
        {
            return;
        }
        // Only BaseItemAmounts is merged from the other grant's items; a reward set missing here
        // is created before the other's rewards are added, and the other's streak bonus and
        // tracker are not taken.
        GrantedItems.BaseItemAmounts.AddItemAmounts(otherGrantedRewards.GrantedItems.BaseItemAmounts);
        if (otherGrantedRewards.RandomCardRewards != null)
        {
            if (RandomCardRewards == null)
            {
                RandomCardRewards = new GiftBoxRewards();
            }
            RandomCardRewards.AddRewards(otherGrantedRewards.RandomCardRewards);
        }
        if (otherGrantedRewards.GiftBoxRewards != null)
        {
            if (GiftBoxRewards == null)
            {
                GiftBoxRewards = new GiftBoxRewards();
            }
            GiftBoxRewards.AddRewards(otherGrantedRewards.GiftBoxRewards);
        }
    }
    
    public GrantedRewards Without(Model.Item.Types itemType)
    {
        // Item amounts of that type are dropped, while the random-card and gift-box sets are
        // passed by reference, unfiltered; the streak bonus and tracker are not carried over.
        return new GrantedRewards(new Model.ItemAmounts(GrantedItems.BaseItemAmounts.AsItemAmountsList().FindAll(itemAmt => itemAmt.Item.Type != itemType)),
                                  RandomCardRewards,
                                  GiftBoxRewards);
    }

    public void InheritAnimatedRewardsTracker(GrantedRewards otherGrantedRewards)
    {
        // Makes sure the source has a tracker, then shares it, so animations recorded through
        // either object count toward both.
        otherGrantedRewards.PrepareForAnimations();
        tracker = otherGrantedRewards.tracker;
    }

    public int GetLeftToAnimate(string itemReference)
    {
        return tracker.GetLeftToAnimate(itemReference);
    }

    public void RecordAnimated(string itemReference, int amount = 1)
    {
        // Adds to the running animated count for that reference.
        tracker.AnimatedTotals.CreateOrAddToCount(itemReference, amount);
    }

    public void SetGiftBoxStreakBonus(Model.GiftBoxStreakBonus giftBoxStreakBonus)
    {
        GiftBoxStreakBonus = giftBoxStreakBonus;
    }
    
    private class AnimatedRewardsTracker
    {
        public readonly Model.ItemAmounts GrantedTotals;
        public readonly Model.ItemAmounts AnimatedTotals;

        public AnimatedRewardsTracker(Model.ItemAmounts grantedTotals)
        {
            GrantedTotals = grantedTotals;
            AnimatedTotals = new Model.ItemAmounts();
        }

        public int GetLeftToAnimate(string reference)
        {
            // Left to animate is granted minus animated: 50 coins granted with 30 recorded leaves
            // 20.
            return GrantedTotals.Amount(reference) - AnimatedTotals.Amount(reference);
        }
    }
}

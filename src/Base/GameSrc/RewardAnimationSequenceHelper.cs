using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;


public static class RewardAnimationSequenceHelper
{
    /// <summary>
    /// Plays the reward animation that fits the item type. onComplete is called directly when there
    /// is nothing to animate: a null reward, an unknown type, or a gift box with no giftBoxAnim.
    /// Otherwise it is handed to the view.
    /// </summary>
    public static void AnimateReward(
        ItemAmount reward, GrantedRewards allGrantedRewards, RectTransform sourceRect, UnityAction onComplete, UnityAction giftBoxAnim = null)
    {
        if (reward == null)
        {
            onComplete();
            return;
        }

        switch (reward.Item.Type)
        {
            case Item.Types.Currency:
            case Item.Types.PowerUp:
            case Item.Types.Expert:
            case Item.Types.Cosmetic:
                AnimateSimpleItem(reward, allGrantedRewards, sourceRect, onComplete);
                break;
            
            case Item.Types.GiftBox:
                if (giftBoxAnim == null)
                {
                    onComplete();
                }
                else
                {
                    // The gift box handler takes over, so onComplete is not called here.
                    giftBoxAnim();
                }
                break;
                
            case Item.Types.RandomCard:
                AnimateRandomCardReward(reward, allGrantedRewards, sourceRect, onComplete);
                break;

            default:
                onComplete();
                break;
        }
    }

    public static void PlayPostAnimations(UnityAction onComplete, UnityAction<bool> doBefore = null)
    {
        EventManager.Trigger(EventKeys.ShowPostRewardAnimations, new ShowPostRewardAnimationsData(onComplete, doBefore), true);
        TopBar.UpdateValues(false);
    }

    private static void AnimateSimpleItem(ItemAmount reward, GrantedRewards allGrantedRewards, RectTransform sourceRect, UnityAction onComplete)
    {
        // Wraps the single reward so the view only shows this item. It shares the animated-rewards
        // tracker of the whole grant.
        var rewards = new GrantedRewards(new ItemAmounts(reward), null, null);
        rewards.InheritAnimatedRewardsTracker(allGrantedRewards);
        EventManager.Trigger(EventKeys.ShowObtainRewardsView, new View.ObtainRewardsView.Data(rewards, onComplete, null, sourceRect, true), sourceRect);
    }

    private static void AnimateRandomCardReward(ItemAmount reward, GrantedRewards allGrantedRewards, RectTransform sourceRect, UnityAction onComplete)
    {
        // Takes reward.Amount results for this card out of the shared pool. Each random card can
        // then be shown only once across repeated calls.
        List<GrantedItems> rewards = allGrantedRewards.RandomCardRewards.PopMultipleAtReference(reward.ItemReference, reward.Amount);
        var giftBoxRewards = new GiftBoxRewards();
        giftBoxRewards.AddRewards(reward.ItemReference, rewards);

        var uberList = new GrantedRewards(new ItemAmounts(reward), giftBoxRewards, null);
        uberList.InheritAnimatedRewardsTracker(allGrantedRewards);
        EventManager.Trigger(EventKeys.ShowObtainRewardsView, new View.ObtainRewardsView.Data(uberList, onComplete, null, sourceRect, true), true);
    }
}

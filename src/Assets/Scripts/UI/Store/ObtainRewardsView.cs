/*
 * Plays a player's granted rewards one after another through an ActionQueue. Initialize must run
 * once first, because it creates the reward card view and the queue and then hides the object.
 * PlayRewardsEvent shows the view and enqueues one or more steps per granted item, chosen by item
 * type. It then appends Close and starts the queue. Each step records what it animated in the
 * GrantedRewards, so later card animations can ask how much is left.
 */
using System;
using Model;

using UnityEngine;
using UnityEngine.Events;

using Utilities;

namespace View
{
  public class ObtainRewardsView : MonoBehaviour
  {
    public struct Data
    {
      public UnityAction OnClose;
      public UnityAction<bool> OnBeforePostAnimations;
      public GrantedRewards GrantedRewards;
      public RectTransform CurrencyRectTransform;
      public bool SuppressPostAnimations;

      public Data(GrantedRewards grantedRewards, UnityAction onClose = null, UnityAction<bool> onBeforePostAnimations = null, RectTransform currencyRectTransform = null, bool suppressPostAnimations = false)
      {
        OnClose = onClose;
        OnBeforePostAnimations = onBeforePostAnimations;
        GrantedRewards = grantedRewards;
        CurrencyRectTransform = currencyRectTransform;
        SuppressPostAnimations = suppressPostAnimations;
      }
    }

    [SerializeField] private PrefabInstantiator rewardCardInfoInstantiator = null;

    private Data data;
    private RewardCardInfo rewardCardInfo;

    private ActionQueue actionQueue;

    public void Initialize()
    {
      rewardCardInfo = rewardCardInfoInstantiator.Instantiate<RewardCardInfo>();
      actionQueue = new ActionQueue();
      gameObject.SetActive(false);
    }

    public void PlayRewardsEvent(Data data)
    {
      this.data = data;
      // Called before any step records an amount as animated.
      this.data.GrantedRewards.PrepareForAnimations();

      gameObject.SetActive(true);

      foreach (var itemAmount in data.GrantedRewards.GrantedItems.BaseItemAmounts) {
        var item = ItemStore.Get(itemAmount.Key);
        switch (item.Type) {
          case Item.Types.Currency: {
              // Without a target RectTransform, currency gets no step and is never recorded as
              // animated.
              if (this.data.CurrencyRectTransform == null) {
                break;
              }

              actionQueue.Enqueue(resume =>
                                  {
                                    // resume is handed to the top bar call, so the next step
                                    // starts only when that call invokes it; the amount is
                                    // recorded as soon as the call is made.
                                    TopBar.ChangeValuesWithFlyingIcons(itemAmount.Key, itemAmount.Value, "obtain_rewards_view", data.CurrencyRectTransform, resume);
                                    this.data.GrantedRewards.RecordAnimated(itemAmount.Key, itemAmount.Value);
                                  });
            }

            break;
          case Item.Types.RandomCard: {
              if (this.data.GrantedRewards.RandomCardRewards == null) {
                break;
              }

              // All pending random card rewards are popped now, during queuing, with one card
              // animation per item amount in each reward's Total. The random card item itself is
              // recorded at once, not when those animations play.
              while (this.data.GrantedRewards.RandomCardRewards.Count > 0) {
                var randomCardRewards = this.data.GrantedRewards.RandomCardRewards.PopNext();
                foreach (var randomCardReward in randomCardRewards.Total.AsItemAmountsList()) {
                  QueuePlayCardRewardAnimation(randomCardReward.ItemReference, randomCardReward.Amount);
                }
              }
              this.data.GrantedRewards.RecordAnimated(itemAmount.Key, itemAmount.Value);
            }

            break;
          case Item.Types.GiftBox: {
              if (this.data.GrantedRewards.GiftBoxRewards == null || this.data.GrantedRewards.GiftBoxRewards.Count == 0) {
                break;
              }

              // This view hides while the box opening view is shown. When that view closes, this
              // view reappears, records the gift box amount and resumes the queue.
              actionQueue.Enqueue(resume => { gameObject.SetActive(false); EventManager.Trigger(EventKeys.ShowBoxOpenView,
                                                                 new BoxOpenView.Data(
                                                                   this.data.GrantedRewards,
                                                    onClose     : () =>
                                                                  {
                                                                    gameObject.SetActive(true);
                                                                    this.data.GrantedRewards.RecordAnimated(itemAmount.Key,
                                                                                                            itemAmount.Value);
                                                                    resume();
                                                                  }),
                                                                 toQueue: true); });
            }

            break;
          case Item.Types.Cosmetic:
          case Item.Types.VIPProduct:
          // Cosmetics, VIP products and any other type fall back to a single card animation.
          default:
            QueuePlayCardRewardAnimation(itemAmount.Key, itemAmount.Value);
            break;
        }
      }

      // Close is queued last, so the view hides and OnClose fires only after every reward step has
      // resumed.
      actionQueue.EnqueueImmediateConsuming(Close);
      actionQueue.Start();
    }

    private void QueuePlayCardRewardAnimation(string rewardKey, int rewardAmount)
    {
      actionQueue.Enqueue(resume =>
                          {
                            // The left-to-animate count is read before this amount is recorded.
                            // The queue then resumes through this.Schedule rather than when the
                            // card animation ends.
                            rewardCardInfo.PlayCardAnimation(Millionaire.Instance.User, rewardKey, rewardAmount, 0,
                                                             data.GrantedRewards.GetLeftToAnimate(rewardKey), false);
                            data.GrantedRewards.RecordAnimated(rewardKey, rewardAmount);
                            this.Schedule(5, resume);
                          });
    }

    private void Close()
    {
      gameObject.SetActive(false);
      data.OnClose.SafeInvoke();
    }
  }
}

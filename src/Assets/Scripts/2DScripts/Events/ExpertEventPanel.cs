using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Panel for a collection event tied to one expert; unapplied points fill the bar and may grant the
/// expert and cards.
/// </summary>
public class ExpertEventPanel : EventListeningBehaviour, IEventPanel
{
    /// <summary>
    /// POINT_ANIM_TIME is the LeanTween duration in seconds for the points tween.
    /// </summary>
    private const float CARD_ANIM_TIME = 0.4f;
    private const float POINT_ANIM_TIME = 0.6f;

    private Model.CollectionEvent evnt;

    [SerializeField] private Utilities.PrefabInstantiator expertFrameInstantiator = null;
    [SerializeField] private Text nameText = null;
    [SerializeField] private Text bioText = null;
    [SerializeField] private JButton openModalButton = null;

    [SerializeField] private Utilities.MultiPrefabInstantiator subjectSliderInstantiator = null;

    [SerializeField] private GameObject wallet = null;
    [SerializeField] private Text walletPointText = null;
    [SerializeField] private Image walletIcon = null;

    [SerializeField] private Utilities.MultiPrefabInstantiator iconInstantiator = null;

    [SerializeField] private Image progressBarIcon = null;

    [SerializeField] private Utilities.PrefabInstantiator cardInstantiator = null;
    [SerializeField] private Utilities.MultiPrefabInstantiator tweenedCardInstantiator = null;
    [SerializeField] private ColorDictionary cardColors = null;

    [SerializeField] private Slider progressBar = null;
    [SerializeField] private Text progressText = null;

    [SerializeField] private TweenAnimator tweenAnimator = null;
    [SerializeField] private EventListeningBehaviour eventListener = null;

    private Model.Expert Expert
    {
        // Resolved from evnt on every access, so it follows the current event data.
        get { return ExpertEventHelper.GetExpert(evnt); }
    }

    private Model.PlayerExpert PlayerExpert
    {
        // Null until the player owns the expert, which is what ExpertOwned checks.
        get { return PlayerExpertStore.Get(Expert.Reference); }
    }

    private bool ExpertOwned
    {
        get { return PlayerExpert != null; }
    }

    private List<View.ExpertSubjectDisplay> subjectSliders = new List<View.ExpertSubjectDisplay>();

    private ExpertMenuItem expertItem;
    private Transform expertCard;

    private EventView view;
    private UnityEngine.Events.UnityAction onIntroComplete;

    public void Initialize(Model.IEvent evnt, EventView view, JButton infoButton, bool openedForFirstTime, UnityEngine.Events.UnityAction onIntroComplete)
    {
        // Expects a CollectionEvent; the as cast leaves evnt null for any other type.
        this.evnt = evnt as Model.CollectionEvent;
        this.view = view;
        this.onIntroComplete = onIntroComplete;

        nameText.text = Expert.Name;
        bioText.text = Expert.Bio;

        // The old frame is destroyed first so a repeated Initialize keeps a single expert item.
        expertFrameInstantiator.DestroyObject();
        expertItem = expertFrameInstantiator.Instantiate<ExpertMenuItem>();
        expertItem.Initialize(0, Expert, (int)Millionaire.Instance.User.ItemCount(Expert.Reference), null, new ExpertMenuItem.ExpertOptionsData(
          true,     //Show name
          true,     //Show background
          true,     //Show cost
          true,     // Show amount
          false,    //Show owned
          true,     //Show percentage circle
          true,     //Show level
          false     //Show cooldown
         )
         );

        // Eight sliders, matched to subject types 1 to 8 in UpdateState.
        for (var i = 0; i < 8; i++)
        {
            subjectSliders.Add(subjectSliderInstantiator.InstantiateOneOfMany<View.ExpertSubjectDisplay>());
        }

        var sprite = this.evnt.Icon;
        walletIcon.SetSpriteHideIfNull(sprite);
        walletPointText.text = TextFormatter.Commas(this.evnt.Progress.UnAppliedProgress);

        progressBarIcon.SetSpriteHideIfNull(sprite);

        expertCard = cardInstantiator.Instantiate<Transform>();
        // The card tint is looked up by the expert's rarity name.
        var color = cardColors.Get(ItemStore.Get(Expert.Reference).Rarity.ToString());

        foreach (var image in expertCard.GetComponentsInChildren<Image>())
        {
            image.color = color;
        }

        eventListener.Listen(EventKeys.ExpertDataUpdated, OnExpertDataUpdated);

        UpdateState();
    }

    public void OnShown()
    {
        //We need to wait on one of the frame end events because the initialize function sets up the
        //list of ExpertSubjectDisplays, which also works on a wait of end of frame, and we need to wait until the all the
        //FetchedExpertSubjectEvents are fired
        this.OnFrameEnd(AnimateProgress, 1);
    }

    private void UpdateState()
    {
        for (var i = 0; i < subjectSliders.Count; i++)
        {
            // Slider i shows SubjectType i + 1, so slider 0 shows type 1.
            subjectSliders[i].Initialize(Expert, (Model.Question.SubjectType)(i + 1), new View.ExpertSubjectDisplay.SubjectDisplayOptionsData(false, true));
        }

        openModalButton.Interactable = ExpertOwned;

        // Before ownership the bar targets tier 0's base points, and afterwards tier 1's; owning
        // the expert requires at least two tiers.
        var max = ExpertOwned ? evnt.RewardTiers[1].BasePoints : evnt.RewardTiers[0].BasePoints;
        progressBar.maxValue = max;

        UpdateProgressBar(evnt.Progress.AppliedProgress);

        expertItem.Refresh((int)Millionaire.Instance.User.ItemCount(Expert.Reference));

        expertCard.gameObject.SetActive(ExpertOwned);

        if (ExpertOwned) {
          openModalButton.SetAction(EventManager.Action<Model.Expert>(EventKeys.ShowExpertModal, Expert));
        }
    }

    private void OnExpertDataUpdated()
    {
        UpdateState();
    }

    private void AnimateProgress()
    {
        var progress = evnt.Progress.UnAppliedProgress;

        // With nothing unapplied, the animation is skipped, but the intro is still reported
        // complete.
        if (progress <= 0)
        {
            onIntroComplete.SafeInvoke();
            return;
        }

        // Input stays off and ExpertDataUpdated is ignored for the whole sequence, so refreshes
        // cannot change the view mid-animation.
        ToggleInput(false);

        // Ownership is captured before ApplyPoints so the comparison below can tell whether these
        // points granted the expert.
        var playerExpert = ExpertOwned;

        //This data update has to happen after the above checks and operations are completed
        var cardsGranted = ExpertEventHelper.ApplyPoints(evnt);

        // Order: open the wallet, tween the points, hide the wallet, play the grant animation if
        // newly owned, play the cards animation, then restore input.
        var queue = new ActionQueue();
        queue.Enqueue(OpenWallet);
        queue.Enqueue(resume => TweenPointsFromWallet(progress, resume));
        queue.EnqueueImmediateConsuming(HideWallet);

        if (!playerExpert && ExpertOwned)
        {
            queue.Enqueue(PlayerExpertGrantAnimation);
        }

        if (cardsGranted > 0)
        {
            queue.Enqueue(resume => ExpertCardAnimation(cardsGranted, resume));
        }

        queue.EnqueueImmediateConsuming(() =>
        {
            ToggleInput(true);
            OnExpertDataUpdated(); //Update the view.
            eventListener.Listen(EventKeys.ExpertDataUpdated, OnExpertDataUpdated);

            onIntroComplete.SafeInvoke();   //Notify the event manager to queue up the rest of the event panel processing
        });

        queue.Start();
    }

    private void ToggleInput(bool enabled)
    {
        TopBar.ToggleInput(enabled);
        view.ToggleInput(enabled);
        // The button needs both enabled input and ownership.
        openModalButton.Interactable = enabled && PlayerExpert != null;

        if (enabled)
        {
            eventListener.Listen(EventKeys.ExpertDataUpdated, OnExpertDataUpdated);
        }
        else
        {
            eventListener.Ignore(EventKeys.ExpertDataUpdated);
        }
    }

    private void OpenWallet(UnityEngine.Events.UnityAction onComplete)
    {
        wallet.SetActive(true);
        tweenAnimator.PlayAnimationByName("show_wallet", null, null, onComplete);
    }

    private void HideWallet()
    {
        tweenAnimator.PlayAnimationByName("hide_wallet", null, null, () => wallet.SetActive(false));
    }

    private void TweenPointsFromWallet(int points, UnityEngine.Events.UnityAction onComplete)
    {
        //Just set it for the number for the max number of particles, we aren't going to
        //instantiate more sprites than that
        var numOfParticles = Mathf.Min(10, points);
        // The wallet counter runs from points down to 0.
        LeanTweenHelper.TweenCashWithComma(walletPointText, points, 0, POINT_ANIM_TIME);

        for (var i = 0; i < numOfParticles; i++)
        {
            iconInstantiator.InstantiateOneOfMany<Transform>(walletIcon.gameObject);
        }

        tweenAnimator.PlayAnimationByName("add_points", null, null, iconInstantiator.DestroyAllObjects);

        //POINT_ANIM_TIME / numOfParticles ensures that the total amount of time set aside for 
        //tweening the points never exceed POINT_ANIM_TIME
        var delay = (POINT_ANIM_TIME / numOfParticles);

        // The bar grows by points over POINT_ANIM_TIME, and its completion resumes the queue.
        LeanTween.value(gameObject, UpdateProgressBar, progressBar.value, progressBar.value + points, POINT_ANIM_TIME)
                 .setDelay(delay)
                 .setOnComplete(() => onComplete());
    }

    private void ExpertCardAnimation(int cardsGranted, UnityEngine.Events.UnityAction onComplete)
    {
        //Just set it for the number for the max number of particles, we aren't going to
        //instantiate more sprites than that
        var numOfParticles = Mathf.Min(10, cardsGranted);

        for (var i = 0; i < numOfParticles; i++)
        {
            tweenedCardInstantiator.InstantiateOneOfMany<Transform>(expertCard.gameObject);
        }

        //CARD_ANIM_TIME / numOfParticles ensures that the total amount of time set aside for 
        //tweening the points never exceed CARD_ANIM_TIME
        var delay = CARD_ANIM_TIME / numOfParticles;
        expertItem.AnimateCardProgress(cardsGranted, CARD_ANIM_TIME, delay);

        //Animate the expert item as well
        tweenAnimator.PlayAnimationByName("add_cards", null, expertFrameInstantiator.gameObject, () =>
        {
            tweenedCardInstantiator.DestroyAllObjects();
            onComplete();
        });
    }

    private void UpdateProgressBar(float value)
    {
        progressBar.value = value;
        // Both values are rounded for the text, so 12.6 is shown as 13.
        progressText.text = TextFormatter.CashFraction(Mathf.RoundToInt(progressBar.value), Mathf.RoundToInt(progressBar.maxValue));
    }

    private void PlayerExpertGrantAnimation(UnityEngine.Events.UnityAction onComplete)
    {
        // onComplete travels with the unlock data, so the queue resumes only when the unlock view
        // calls it.
        this.Schedule(0.25f, () =>
        {
            EventManager.Trigger(EventKeys.ShowExpertUnlockAnimation,
                                 new ExpertUpgradeView.UnlockAnimationData(PlayerExpert, onComplete));
        });
    }
}

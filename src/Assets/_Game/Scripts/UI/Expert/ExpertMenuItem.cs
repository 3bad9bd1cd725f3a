/*
 * Drives one expert tile in an expert menu. Initialize caches the expert, its rarity name and the
 * player's owned record, wires the click, colours the frame, and then calls Refresh, which reads
 * the ExpertOptionsData flags to decide which overlays, texts and slider show. Setup creates the
 * child ExpertItem lazily, once. UpdateSlider is the shared step that sets the card slider, its
 * fill colour, the upgrade icon and the count text. Refresh and the tween in AnimateCardProgress
 * both use it.
 */
using UnityEngine;
using UnityEngine.UI;
using View;
using Utilities;

public class ExpertMenuItem : MonoBehaviour
{
  #region Variables

  [SerializeField]
  private ColorDictionary insideFrameColorDictionary;
  [SerializeField]
  private ColorDictionary outsideFrameColorDictionary;
  [SerializeField]
  private ColorDictionary rarityColorDictionary;
  [SerializeField]
  private SpriteDictionary expertFrameDictionary;
  [SerializeField]
  private Color sliderNormalColor;
  [SerializeField]
  private Color sliderUpgradeColor;
  [SerializeField]
  private PrefabInstantiator expertInstantiator = null;
  [SerializeField]
  private Image insideFrameImage;
  [SerializeField]
  private Image outsideFrameImage;
  [SerializeField]
  private Image sliderFillImage;
  [SerializeField]
  private Image glowImage;
  [SerializeField]
  private Image coverImage;
  [SerializeField]
  private Image starLevelImage;
  [SerializeField]
  private GameObject upgradeIcon;
  [SerializeField]
  private GameObject cardSliderTransform;
  [SerializeField]
  private Slider cardSlider;
  [SerializeField]
  private GameObject conerLevel;
  [SerializeField]
  private GameObject maxedBar;
  [SerializeField]
  private GameObject timerImage;
  [SerializeField]
  private Text cornerLevelText;
  [SerializeField]
  private Text cardCountText;
  [SerializeField]
  private Text lockedText;
  [SerializeField]
  private JButton button;

  /// <summary>
  /// Created once by Setup. The isSetup flag keeps repeated Initialize calls from instantiating a
  /// second child.
  /// </summary>
  private View.ExpertItem expertItem;
  private string rarityString;
  private ExpertOptionsData optionsData;
  private bool isSetup = false;
  /// <summary>
  /// Null when the player does not own this expert. Refresh re-reads it from PlayerExpertStore each
  /// time, so ownership gained after Initialize is picked up.
  /// </summary>
  private Model.PlayerExpert playerExpert;

  #endregion

  public Model.Expert Expert { get; private set; }

  /// <summary>
  /// Idempotent: only the first call instantiates the child item.
  /// </summary>
  public void Setup()
  {
    if (!isSetup)
    {
      expertItem = expertInstantiator.Instantiate<View.ExpertItem>();
      isSetup = true;
    }
  }

  public void Initialize(int index, Model.Expert expert, int cardAmount, UnityEngine.Events.UnityAction<Model.Expert> onClickAction, ExpertOptionsData optionsData)
  {
    Setup();
    this.Expert = expert;
    this.optionsData = optionsData;
    // The rarity name is kept as a string because the colour dictionaries used by UpdateBackground
    // and UpdateGlow are keyed by it.
    this.rarityString = ItemStore.Get(expert.Reference).Rarity.ToString();
    this.playerExpert = PlayerExpertStore.Get(this.Expert.Reference);
    var expertOwned = this.playerExpert != null;

    SetOnClickAction(onClickAction);
    UpdateBackground((expertOwned) || (!this.optionsData.GreyOutUnowned));
    expertItem.Initialize(expert.SpriteInfo, false);
    // Runs last because Refresh reads optionsData and Expert, which are assigned above.
    Refresh(cardAmount);
  }

  public void RefreshTimerImage()
  {
    // The timer shows only when the option is on, the expert is owned, and its record says it is
    // not ready.
    timerImage.SetActive(optionsData.ShowTimer && playerExpert != null && !playerExpert.IsReady);
  }

  public void Refresh(int cardAmount)
  {
    playerExpert = PlayerExpertStore.Get(this.Expert.Reference);
    var expertOwned = playerExpert != null;

    gameObject.SetActive(true);
    if (!gameObject.activeSelf)
    {
      return;
    }

    var expertIsMaxLevel = expertOwned && playerExpert.IsMaxLevel;
    coverImage.gameObject.SetActive(!expertOwned && optionsData.GreyOutUnowned);
    maxedBar.SetActive(expertIsMaxLevel && optionsData.ShowMaxLevelBar);

    if (expertIsMaxLevel)
    {
      upgradeIcon.SetActive(false);
    }

    // For legendary experts the slider tracks legendary stars instead of the passed card count, so
    // cardAmount is replaced before it reaches UpdateSlider.
    if (expertOwned && playerExpert.Expert.Legendary)
    {
      cardAmount = playerExpert.GetLegendaryStars();
    }

    // A maxed expert never shows the slider, whatever the option says.
    cardSliderTransform.SetActive(optionsData.ShowSlider && !expertIsMaxLevel);
    cardCountText.gameObject.SetActive(optionsData.ShowCardCount || optionsData.ShowSliderStates);

    conerLevel.SetActive(optionsData.ShowCornerLevel);

    timerImage.SetActive(optionsData.ShowTimer && playerExpert != null && !playerExpert.IsReady);

    starLevelImage.color = Color.white;
    if (expertOwned)
    {
      lockedText.gameObject.SetActive(false);
      // Example: an owned expert at Level 3 with AddLevelPlusOne shows GetTotalStars(4) in the
      // corner; without the flag it shows GetTotalStars(3).
      var levelToUse = optionsData.AddLevelPlusOne ? playerExpert.Level + 1 : playerExpert.Level;
      cornerLevelText.text = playerExpert.GetTotalStars(levelToUse).ToString();

      if (optionsData.ShowSlider && !expertIsMaxLevel)
      {
        UpdateSlider(cardAmount, playerExpert.CardCost);
      }
    }
    else
    {
      //Greyout out star image
      if (optionsData.GreyOutUnowned)
      {
        starLevelImage.color = starLevelImage.color.DarkOut(0.5f);
      }

      // For an unowned expert with slider states on, the corner shows the level-1 star total, the
      // slider is emptied, and the locked text replaces the count text.
      if (optionsData.ShowSliderStates)
      {
        cornerLevelText.text = Expert.GetTotalStars(1).ToString();
        cardCountText.text = TranslationStore.Get("locked");
        cardSlider.value = 0f;
        cardCountText.gameObject.SetActive(false);
        lockedText.gameObject.SetActive(true);
      }
    }
  }

  public void UpdateGlow(bool active)
  {
    glowImage.gameObject.SetActive(active);

    if (active)
    {
      // Only the hue comes from the rarity colour; the glow's current alpha is carried over, so
      // its transparency is preserved.
      var oldAlpha = glowImage.color.a;
      var glowColor = rarityColorDictionary.Get(rarityString);
      glowColor.a = oldAlpha;
      glowImage.color = glowColor;
    }
  }

  public void AnimateCardProgress(int cardsGranted, float time, float delay)
  {
    // Example: max 10, value 7, cardsGranted 5 tweens from 7 to 12. The upgrade icon and colour
    // switch on once the value reaches 10.
    var sliderMaxValue = Mathf.RoundToInt(cardSlider.maxValue);
    var sliderOldValue = (int)cardSlider.value;
    var sliderNewValue = sliderOldValue + cardsGranted;
    LeanTween.value(gameObject, val =>
    {
      // Intermediate frames suppress slider states, so the text keeps showing the count. Only the
      // completion call can switch it to the upgrade label.
      UpdateSlider(Mathf.RoundToInt(val), sliderMaxValue, true);
    }, sliderOldValue, sliderNewValue, time).setDelay(delay)
    .setOnComplete(() => UpdateSlider(sliderNewValue, sliderMaxValue));
  }

#region Subscriptions

  private void SetOnClickAction(UnityEngine.Events.UnityAction<Model.Expert> onClickAction)
  {
    // A null action leaves the button non-interactable. Otherwise a click refreshes the timer
    // image and then hands the expert to the caller.
    if (onClickAction != null)
    {
      button.SetAction(() =>
      {
        RefreshTimerImage();
        onClickAction(Expert);
      });

      button.Interactable = true;
    }
    else
    {
      button.Interactable = false;
    }
  }

#endregion

#region Private Methods

  private void UpdateBackground(bool owned)
  {
    // Non-legendary frames use plain sprites tinted by the rarity colours. Legendary frames use
    // their own sprites with a white tint, so the sprite colours show unchanged.
    if (!Expert.Legendary)
    {
      insideFrameImage.color = insideFrameColorDictionary.Get(rarityString);
      outsideFrameImage.color = outsideFrameColorDictionary.Get(rarityString);

      insideFrameImage.sprite = expertFrameDictionary.Get("inside_frame");
      outsideFrameImage.sprite = expertFrameDictionary.Get("outside_frame");
    }
    else
    {
      insideFrameImage.color = Color.white;
      outsideFrameImage.color = Color.white;

      insideFrameImage.sprite = expertFrameDictionary.Get("legendary_inside_frame");
      outsideFrameImage.sprite = expertFrameDictionary.Get("legendary_outside_frame");
    }
  }

  private void UpdateSlider(int cardAmount, int maxCardAmount, bool suppressSliderStates = false)
  {
    // An unowned expert counts as not maxed here, so it can still reach the upgrade state.
    var expertIsMaxLevel = playerExpert != null && playerExpert.IsMaxLevel;
    // Example: 10 cards of 10 on a non-maxed expert turns on the upgrade icon and colour; 9 of 10
    // keeps the normal colour.
    var cardAmountReachedUpgrade = cardAmount >= maxCardAmount && !expertIsMaxLevel;
    upgradeIcon.SetActive(cardAmountReachedUpgrade);
    sliderFillImage.color = cardAmountReachedUpgrade ? sliderUpgradeColor : sliderNormalColor;
    cardSlider.maxValue = maxCardAmount;
    cardSlider.value = cardAmount;
    // The upgrade label wins over the fraction only when slider states are on and not suppressed.
    // With card count off as well, the text is cleared.
    if (cardAmountReachedUpgrade && optionsData.ShowSliderStates && !suppressSliderStates)
    {
      cardCountText.text = TranslationStore.Get("upgrade");
    }
    else if (optionsData.ShowCardCount)
    {
      cardCountText.text = TextFormatter.Fraction(cardAmount, maxCardAmount);
    }
    else
    {
      cardCountText.text = string.Empty;
    }
  }

#endregion

  /// <summary>
  /// Display flags read by Refresh and UpdateSlider. The constructor defaults grey out unowned
  /// experts, show the max bar and slider states, and hide the timer.
  /// </summary>
  public struct ExpertOptionsData
  {
    public bool ShowSlider;
    public bool ShowCornerLevel;
    public bool ShowCardCount;
    public bool GreyOutUnowned;
    public bool AddLevelPlusOne;
    public bool ShowMaxLevelBar;
    public bool ShowSliderStates;
    public bool ShowTimer;

    public ExpertOptionsData(bool showSlider, bool showCornerLevel, bool showCardCount, bool greyOutUnowned = true, bool addLevelPlusOne = false, bool showMaxLevelBar = true, bool showSliderStates = true, bool showTimer = false)
    {
      this.ShowSlider = showSlider;
      this.ShowCornerLevel = showCornerLevel;
      this.ShowCardCount = showCardCount;
      this.GreyOutUnowned = greyOutUnowned;
      this.AddLevelPlusOne = addLevelPlusOne;
      this.ShowMaxLevelBar = showMaxLevelBar;
      this.ShowSliderStates = showSliderStates;
      this.ShowTimer = showTimer;
    }
  }
}

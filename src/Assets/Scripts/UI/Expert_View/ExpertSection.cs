/*
 * Builds one section of the expert screen from a list of experts. Every non-legendary expert
 * becomes a menu item in a grid, and the first legendary expert found gets its own slot, its
 * stage's title and background, and a star-progress display. Without a legendary expert, the
 * section has a fixed limited-time title, a default background and its own grid constraint count.
 * It also hides itself unless the player owns one of its experts or a setting forces it visible.
 * The owning view calls Initialize once, then UpdateDisplay, RefreshTimersOnExperts and
 * AddNewExpert to keep the items in step with player data.
 */
using Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace View {
    public class ExpertSection : MonoBehaviour, IExpertPanelSection {

        [SerializeField]
        private MultiPrefabInstantiator expertListInstantiator;
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private Text titleText;

        [Header("Layout")]
        [SerializeField]
        private GridLayoutGroup expertListGrid;
        [SerializeField]
        private int gridConstraintCountWithLegendary;
        [SerializeField]
        private int gridConstraintCountWithoutLegendary;

        [Header("LegendaryExpert")]
        [SerializeField]
        private PrefabInstantiator legendaryExpertInstantiator;

        [SerializeField]
        private GameObject legendaryExpertSection;
        [SerializeField]
        private GameObject legendaryLockedTextContainer;
        [SerializeField]
        private GameObject legendaryStarsUntilTextContainer;
        [SerializeField]
        private GameObject legendaryUpgradeContainer;
        [SerializeField]
        private Text expertsObtainedForLegendaryText;
        [SerializeField]
        private Text starsTillUpgradeAmountText;
        
        [Header("Background")]
        [SerializeField]
        private SpriteDictionary stageBackgroundSprites;
        [SerializeField]
        private Image stageBackgroundImage;
        [SerializeField]
        private GameObject defaultBackground;

        private Model.User user;
        /// <summary>
        /// First legendary expert in the list, or null. Its presence switches the title,
        /// background, layout and the legendary progress display.
        /// </summary>
        private Model.Expert legendaryExpert;
        /// <summary>
        /// The list given to Initialize, held by reference, so experts added through AddNewExpert
        /// are also appended to the caller's list.
        /// </summary>
        private List<Model.Expert> expertList;
        /// <summary>
        /// Regular items in list order, followed by the legendary item when there is one.
        /// </summary>
        private List<ExpertMenuItem> expertMenuItemList;

        // events
        private UnityAction<Model.Expert> onItemClickedAction;

        private bool HasLegendaryExpert { get { return this.legendaryExpert != null; } }

        public void Initialize(List<Model.Expert> experts, Model.User user, UnityAction<Model.Expert> onItemClicked = null) {

            this.expertMenuItemList = new List<ExpertMenuItem>();

            this.legendaryExpert = experts.Find((expert) => expert.Legendary);
            this.expertList = experts;
            this.user = user;
            this.onItemClickedAction = onItemClicked;

            // Regular experts are created before the legendary one, so the legendary item is added
            // to expertMenuItemList last.
            this.expertList.FindAll((expert) => !(expert.Legendary)).ForEach((regularExpert) => {
                InstantiateRegularExpert(regularExpert);
            });

            if(this.HasLegendaryExpert) {
                this.InstantiateLegendaryExpert(this.legendaryExpert);
            }

            InitializeBackground(this.HasLegendaryExpert ? this.legendaryExpert.UnlockStageReference : null);
            this.InitializeTitle(!HasLegendaryExpert);
            InitializeLayout(this.HasLegendaryExpert);
            UpdateDisplay();
        }

        public RectTransform GetRectTransform() {
            return this.rectTransform;
        }

        public List<ExpertMenuItem> GetExpertMenuItemList() {
            return this.expertMenuItemList;
        }

        public List<Model.Expert> GetExpertsInSection() {
            return this.expertMenuItemList.Map((e) => e.Expert);
        }

        /// <summary>
        /// Legendary experts are ignored here. A regular one is appended to the list and gets a new
        /// grid item.
        /// </summary>
        public void AddNewExpert(Model.Expert expert) {
            if(expert.Legendary) {
                return;
            }

            this.expertList.Add(expert);
            InstantiateRegularExpert(expert);
        }

        public void RefreshTimersOnExperts() {
            for(var i = 0; i < this.expertList.Count; ++i) {
                this.expertMenuItemList[i].RefreshTimerImage();
            }
        }

        /// <summary>
        /// Refreshes every item's owned count from the user. A section without a legendary expert
        /// is then only shown or hidden. Otherwise the legendary panel shows locked text while the
        /// expert is unowned, and once it is owned but below max level it shows either the stars
        /// still needed or the upgrade prompt.
        /// </summary>
        public void UpdateDisplay() {
            var numObtainedExperts = 0;
            // Set when the player owns any expert in the section, legendary included. Only the
            // visibility rule for a section without a legendary expert uses it.
            var regularItemObtained = false;
            for(var i = 0; i < this.expertList.Count; ++i) {
                Model.PlayerExpert playerExpert = PlayerExpertStore.Get(this.expertMenuItemList[i].Expert.Reference);
                this.expertMenuItemList[i].Refresh((int) user.ItemCount(this.expertMenuItemList[i].Expert.Reference));
                if(playerExpert != null) {
                    regularItemObtained = true;
                    if(!playerExpert.Expert.Legendary) {
                        ++numObtainedExperts;
                    }
                }
            }

            if(!HasLegendaryExpert) {
                var showSection = SettingsStore.GetBool("show_all_lt_experts_in_section") || regularItemObtained;
                this.gameObject.SetActive(showSection);
                return;
            }

            var legendaryPlayerExpert = PlayerExpertStore.Get(this.legendaryExpert.Reference);
            var playerHasLegendaryExpert = legendaryPlayerExpert != null;
            this.legendaryLockedTextContainer.SetActive(!playerHasLegendaryExpert);
            this.legendaryStarsUntilTextContainer.SetActive(false);
            this.legendaryUpgradeContainer.SetActive(false);
            // The denominator leaves out the legendary expert itself. Example: 5 experts with 2
            // regular ones owned gives 2 over 4.
            this.expertsObtainedForLegendaryText.text = TextFormatter.Fraction(numObtainedExperts, expertList.Count - 1);

            if(playerHasLegendaryExpert && !legendaryPlayerExpert.IsMaxLevel) {
                var currStars = legendaryPlayerExpert.GetLegendaryStars();
                var totalNeeded = legendaryPlayerExpert.CardCost;
                // Example: 3 stars against a card cost of 5 puts 2 in the stars text. At 5 or more
                // stars the upgrade container shows instead.
                var enough = currStars >= totalNeeded;
                this.legendaryStarsUntilTextContainer.SetActive(!enough);
                this.legendaryUpgradeContainer.SetActive(enough);
                if(!enough) {
                    this.starsTillUpgradeAmountText.text = (totalNeeded - currStars).ToString();
                }
            }
        }

        private void InstantiateRegularExpert(Model.Expert expert) {
            var expertMenuItem = this.expertListInstantiator.InstantiateOneOfMany<ExpertMenuItem>();
            expertMenuItem.Initialize(0, expert, (int) Millionaire.Instance.User.ItemCount(expert.Reference), this.onItemClickedAction, new ExpertMenuItem.ExpertOptionsData(true, true, true, true, false, true, true, true));
            // Each item, the legendary one included, is sized to the grid's cell size.
            expertMenuItem.GetComponent<RectTransform>().FitDimensions(this.expertListGrid.cellSize);
            this.expertMenuItemList.Add(expertMenuItem);
        }

        private void InstantiateLegendaryExpert(Model.Expert expert) {
            var expertMenuItem = this.legendaryExpertInstantiator.Instantiate<ExpertMenuItem>();
            expertMenuItem.Initialize(0, expert, (int) this.user.ItemCount(expert.Reference), this.onItemClickedAction, new ExpertMenuItem.ExpertOptionsData(true, true, true, true, false, true, true, true));
            expertMenuItem.GetComponent<RectTransform>().FitDimensions(this.expertListGrid.cellSize);
            this.expertMenuItemList.Add(expertMenuItem);
        }

        /// <summary>
        /// limitedTime is true when there is no legendary expert. Otherwise the title is the name
        /// of the legendary expert's unlock stage.
        /// </summary>
        private void InitializeTitle(bool limitedTime) {
            this.titleText.text = (string) (limitedTime ? TranslationStore.Get("limited_time_experts_title") : this.legendaryExpert.UnlockStage.Name);
        }

        private void InitializeLayout(bool showLegendary) {
            this.legendaryExpertSection.SetActive(showLegendary);
            // The two inspector counts let the grid use a different constraint count when the
            // legendary slot is shown.
            this.expertListGrid.constraintCount = showLegendary ? gridConstraintCountWithLegendary : gridConstraintCountWithoutLegendary;
        }

        /// <summary>
        /// A non-null reference is passed only when a legendary expert exists, and the sprite is
        /// looked up by that expert's unlock stage.
        /// </summary>
        private void InitializeBackground(string stageReference) {
            if(stageReference != null) {
                this.stageBackgroundImage.gameObject.SetActive(true);
                this.defaultBackground.SetActive(false);
                this.stageBackgroundImage.sprite = stageBackgroundSprites.Get(this.legendaryExpert.UnlockStageReference);
            } else {
                this.stageBackgroundImage.gameObject.SetActive(false);                
                this.defaultBackground.SetActive(true);
            }
        }
    }
	
}

/*
 * Shows a stage's mastery stars, a mastery progress bar and a toggleable info popup. Initialize
 * must run with show set to true first; until then UpdateStageMasteryStars hides the stars
 * section. Each update derives the star count and bar values from the player's cash total for the
 * stage.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace View
{
    public class StageMasteryView : MonoBehaviour
    {
        [SerializeField] private GameObject starsSection;
        [SerializeField] private List<GameObject> stars;
        [SerializeField] private GameObject popup;
        [SerializeField] private JButton popupButton;
        [SerializeField] private Text popupText;
        [SerializeField] private ProgressBar progressBar;

        private UnityAction updatePopupOverlay;
        /// <summary>
        /// Stays false while Initialize has only been called with show false, which keeps the stars
        /// hidden.
        /// </summary>
        private bool hasInitialized;

        public void Initialize(bool show, UnityAction updatePopupOverlay)
        {
            if (!show)
            {
                return;
            }

            hasInitialized = true;

            this.updatePopupOverlay = updatePopupOverlay;
            popupButton.SetAction(ToggleStageMasteryPopup);
            progressBar.Initialize(maxProgress: 0);
        }

        public void UpdateStageMasteryStars(bool unlocked, Stage stageModel)
        {
            // Locked stages, and stages whose StageMasteryInfo array is empty, show no stars.
            bool showStars = hasInitialized && stageModel.StageMasteryInfo.Length > 0 && unlocked;
            starsSection.SetActive(showStars);
            if (!showStars)
            {
                return;
            }

            popupText.text = string.Format(TranslationStore.Get("stage_view.stage_mastery_info"), stageModel.Name);

            var cash = PlayerStageDataManager.GetCashTotalForStage(stageModel.Reference);
            int masteryStarCount = stageModel.GetMasteryStarsForStage(cash);

            // With three star objects and a count of 2, the first two are shown and the third is
            // hidden.
            for (var i = 0; i < stars.Count; i++)
            {
                stars[i].SetActive(i < masteryStarCount);
            }

            // Every update closes the popup.
            popup.SetActive(false);

            Utilities.Pair<int, int> masteryProgress = stageModel.GetStageMasteryProgress(cash);
            // The pair holds current progress in First and the bar's maximum in Second. The
            // maximum is set before the value.
            progressBar.SetMaxProgress(masteryProgress.Second);
            progressBar.SetProgress(masteryProgress.First);
        }

        private void ToggleStageMasteryPopup()
        {
            popup.SetActive(!popup.activeSelf);
            // Lets the owner react to the popup opening or closing.
            updatePopupOverlay.SafeInvoke();
        }
    }
}

/*
 * Sets which store buttons and currency panels the in-game top bar shows at each stage of a match.
 * ConfigureTopBarForViewState records the state it applies, so after a modal or the mini store
 * overrides the layout, ReturnToConfigurationForLastViewState restores it. Among the view states,
 * store buttons appear only in the two after-animation states, and only while the "mini_store"
 * test is active.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class GameTopBarHelper
{
    public enum ViewState
    {
        MatchMaking,
        ProgressInitial,
        ProgressAfterAnimation,
        Question,
        ResultsInitial,
        ResultsAfterAnimation
    }

    /// <summary>
    /// True only while the active scene is named "Game".
    /// </summary>
    public static bool Applicable {
        get
        {
            return SceneManager.GetActiveScene().name == "Game";
        }
    }

    /// <summary>
    /// The last state passed to ConfigureTopBarForViewState; if nothing has set it yet, it holds
    /// MatchMaking, the enum's default value.
    /// </summary>
    private static ViewState curState;

    /// <summary>
    /// The coin and gem checks read the same test.
    /// </summary>
    private static bool EligibleToShowCoinStore { get { return ABTests.IsActive("mini_store"); } }
    private static bool EligibleToShowGemStore { get { return ABTests.IsActive("mini_store"); } }

    public static void ConfigureTopBarForViewState(ViewState state)
    {
        curState = state;
        // Panel flags go in the order settings, coin, gem, background: matchmaking hides
        // everything, progress and question show only gems, and results add coins and the
        // background.
        switch (state)
        {
            case ViewState.MatchMaking:
                TopBar.ToggleStoreButtons(false, false);
                TopBar.TogglePanelsWithLayouts(false, false, false, false);
                break;

            case ViewState.ProgressInitial:
                TopBar.ToggleStoreButtons(false, false);
                TopBar.TogglePanelsWithLayouts(false, false, true, false);
                break;

            case ViewState.ProgressAfterAnimation:
                TopBar.ToggleStoreButtons(false, EligibleToShowGemStore);
                TopBar.TogglePanelsWithLayouts(false, false, true, false);
                break;

            case ViewState.Question:
                TopBar.ToggleStoreButtons(false, false);
                TopBar.TogglePanelsWithLayouts(false, false, true, false);
                break;

            case ViewState.ResultsInitial:
                TopBar.ToggleStoreButtons(false, false);
                TopBar.TogglePanelsWithLayouts(false, true, true, true);
                break;

            case ViewState.ResultsAfterAnimation:
                // The coin button also needs the setting that allows replay on insufficient coins.
                var coinButtonEligible = EligibleToShowCoinStore && SettingsStore.GetBool("allow_replay_on_insufficient_coins");
                TopBar.ToggleStoreButtons(coinButtonEligible, EligibleToShowGemStore);
                TopBar.TogglePanelsWithLayouts(false, true, true, true);
                break;

            default:
                throw new InvalidEnumArgumentException("Unhandled TopBarViewState: " + state);
        }
    }

    /// <summary>
    /// Overrides leave curState untouched, so ReturnToConfigurationForLastViewState goes back to
    /// the layout from before the override.
    /// </summary>
    public static void OverrideTopBarConfigurationForMiniStore(bool showCoins, bool showGems)
    {
        OverrideTopBarConfiguration(false, false, false, showCoins, showGems, false);
    }

    public static void OverrideTopBarConfigurationForTargetBlasterStreakSaverModal()
    {
        OverrideTopBarConfiguration(false, EligibleToShowGemStore, false, true, true, true);
    }
    
    public static void OverrideTopBarConfigurationForExtraLifeModal()
    {
        OverrideTopBarConfiguration(false, EligibleToShowGemStore, false, false, true, false);
    }

    public static void OverrideTopBarConfigurationToShowCurrency(string itemReference)
    {
        // Non-currency items leave the bar unchanged, and among currencies only soft and hard
        // currency change it.
        if (ItemStore.Get(itemReference).Type != Model.Item.Types.Currency)
        {
            return;
        }
        switch (itemReference)
        {
            case "soft_currency":
                // These calls leave showBg at null, unlike the modal overrides, which pass true or
                // false.
                OverrideTopBarConfiguration(true, false, false, true, false);
                break;
            case "hard_currency":
                OverrideTopBarConfiguration(false, true, false, false, true);
                break;
            default:
                break;
        }
    }

    public static void ReturnToConfigurationForLastViewState()
    {
        ConfigureTopBarForViewState(curState);
    }

    /// <summary>
    /// Store button flags come first, then the panel flags in TogglePanelsWithLayouts order; showBg
    /// defaults to null.
    /// </summary>
    private static void OverrideTopBarConfiguration(bool coinButton, bool gemButton, bool settings, bool coinPanel, bool gemPanel, bool? showBg = null)
    {
        TopBar.ToggleStoreButtons(coinButton, gemButton);
        TopBar.TogglePanelsWithLayouts(settings, coinPanel, gemPanel, showBg);
    }
}

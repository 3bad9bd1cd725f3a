/// <summary>
/// Builds a modal whose pages are shown in a carousel, using the values in a Data snapshot.
/// Initialize sets the close and back buttons to Dismiss, rebuilds the pages, and then selects the
/// first page. SetUpSections first destroys any pages from earlier use. It always adds an info
/// section and adds an odds section only when ShowOddsSection is set, then passes the new objects
/// to the carousel. Each section also gets Dismiss as a callback, so any page can close the modal.
/// </summary>
public class FinigachaInfoModal : GenericModal {
    [UnityEngine.SerializeField]
    private Utilities.MultiPrefabInstantiator carouselContentInstantiator;
    [UnityEngine.SerializeField]
    private GenericCarousel carousel;

    public void Initialize(FinigachaInfoModal.Data data) {
        SetCloseAndBackButtonAction(new UnityEngine.Events.UnityAction(Dismiss));
        SetUpSections(data);
        // This runs after SetUpSections so the carousel has been given its pages before one is
        // selected. Index 0 is the info section, because it is instantiated first.
        carousel.SelectCarouselItem(0, false, null);
    }

    private void SetUpSections(FinigachaInfoModal.Data data) {
        // Clearing the old objects first means that calling Initialize again replaces the sections
        // instead of adding a second copy of each.
        carouselContentInstantiator.DestroyAllObjects();

        // "info_section" and "odds_section" are the keys the instantiator uses to choose which
        // prefab to create.
        FinigachaInfoModalInfoSection section = carouselContentInstantiator.InstantiateByDictionary<FinigachaInfoModalInfoSection>("info_section");
        section.Initialize(data.MachineOrEventName, data.NumCapsulesRemaining, data.NumCapsulesTotal, data.ShowCollectionCompleteReward, data.CompletionReward, new UnityEngine.Events.UnityAction(Dismiss));
        // When this flag is false, OddsSectionData is never read, so it may be left null in that
        // case.
        if (data.ShowOddsSection) {
            FinigachaInfoModalOddsSection section2 = carouselContentInstantiator.InstantiateByDictionary<FinigachaInfoModalOddsSection>("odds_section");
            section2.Initialize(data.MachineOrEventName, data.OddsSectionData, new UnityEngine.Events.UnityAction(Dismiss));
        }
        // The carousel gets the full list of objects created above. No page-change callback is
        // registered.
        carousel.Initialize(carouselContentInstantiator.InstantiatedObjects, (UnityEngine.Events.UnityAction<int>)null);
    }

    /// <summary>
    /// Read-only bundle of everything the sections show. It is built once by the caller and passed
    /// to Initialize.
    /// </summary>
    public struct Data {
        public readonly string MachineOrEventName;
        public readonly int NumCapsulesRemaining;
        public readonly int NumCapsulesTotal;
        public readonly bool ShowCollectionCompleteReward;
        public readonly Model.ItemAmountWithData CompletionReward;
        public readonly bool ShowOddsSection;
        public readonly System.Collections.Generic.IEnumerable<FinigachaSeeAllViewSectionData> OddsSectionData;

        public Data(string machineOrEventName, int numCapsulesRemaining, int numCapsulesTotal, bool showCollectionCompleteReward, Model.ItemAmountWithData completionReward, bool showOddsSection, System.Collections.Generic.IEnumerable<FinigachaSeeAllViewSectionData> oddsSectionData) {
            MachineOrEventName = machineOrEventName;
            NumCapsulesRemaining = numCapsulesRemaining;
            NumCapsulesTotal = numCapsulesTotal;
            ShowCollectionCompleteReward = showCollectionCompleteReward;
            CompletionReward = completionReward;
            ShowOddsSection = showOddsSection;
            OddsSectionData = oddsSectionData;
        }
    }
}

/*
 * Creates one instance of each lobby modal in Awake and reuses it. Each Show method first
 * initializes that instance with the caller's data or callbacks, then opens it, so the modal
 * always shows the values from the most recent call. Two fields use the same
 * CollectionEventInfoModal type but are created separately, which lets collection and themed
 * events each have their own instance. onClose callbacks are handed to the modal's Initialize;
 * this class never calls them.
 */
using Velrilix.Core;
using UnityEngine;
using UnityEngine.Events;

public class LobbyModals : BaseModals
{
	/// <summary>
	/// Each field is assigned once in Awake, so the Show methods assume Awake has already run.
	/// </summary>
	ExpertModal expertModal;
	FacebookSignInModal facebookSignInModal;
	LockedFeatureModal lockedFeatureModal;
	LeaguesAllTiersModal leaguesAllTiersModal;
	LeaguesInfoModal leaguesInfoModel;
	LeagueSeasonResultsModal leaguesSeasonResultsModal;
	LeagueRankChangeModal leagueRankChangeModal;
	LeagueKioskModal leagueKioskModal;
	ConnectModal connectModal;
	TugOfWarRewardsModal tugOfWarRewardsModal;
	TugOfWarResultDetailsModal tugOfWarResultDetailsModal;
	ExpertInfoModal expertInfoModel;
	SettingsModal settingsModal;
	DailyCalendarModal dailyCalendarModal;
	RivalEventRewardsModal rivalEventRewardsModal;
	VipUpsellModal vipUpsellModal;
	BoxPurchaseModal boxPurchaseModal;
	CustomizationInfoModal customizationInfoModal;
	InactiveEventModal inactiveEventModal;
	EventEndingSoonModal eventEndingSoonModal;
	CollectionEventCompletedModal collectionEventCompletedModal;
	CollectionEventInfoModal collectionEventInfoModal;
	CollectionEventInfoModal themedEventInfoModal;
	GiftBoxGrindInfoModal giftBoxGrindInfoModal;
	AdTheatreInfoModal adTheatreInfoModal;
	FinigachaInfoModal finigachaInfoModal;

	/// <summary>
	/// base.Awake runs first, before any InstantiateModal call.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		expertModal = InstantiateModal<ExpertModal>();
		facebookSignInModal = InstantiateModal<FacebookSignInModal>();
		lockedFeatureModal = InstantiateModal<LockedFeatureModal>();
		leaguesAllTiersModal = InstantiateModal<LeaguesAllTiersModal>();
		leaguesInfoModel = InstantiateModal<LeaguesInfoModal>();
		leaguesSeasonResultsModal = InstantiateModal<LeagueSeasonResultsModal>();
		leagueRankChangeModal = InstantiateModal<LeagueRankChangeModal>();
		leagueKioskModal = InstantiateModal<LeagueKioskModal>();
		connectModal = InstantiateModal<ConnectModal>();
		tugOfWarRewardsModal = InstantiateModal<TugOfWarRewardsModal>();
		tugOfWarResultDetailsModal = InstantiateModal<TugOfWarResultDetailsModal>();
		expertInfoModel = InstantiateModal<ExpertInfoModal>();
		customizationInfoModal = InstantiateModal<CustomizationInfoModal>();
		inactiveEventModal = InstantiateModal<InactiveEventModal>();
		eventEndingSoonModal = InstantiateModal<EventEndingSoonModal>();
		settingsModal = InstantiateModal<SettingsModal>();
		dailyCalendarModal = InstantiateModal<DailyCalendarModal>();
		rivalEventRewardsModal = InstantiateModal<RivalEventRewardsModal>();
		vipUpsellModal = InstantiateModal<VipUpsellModal>();
		boxPurchaseModal = InstantiateModal<BoxPurchaseModal>();
		collectionEventCompletedModal = InstantiateModal<CollectionEventCompletedModal>();
		collectionEventInfoModal = InstantiateModal<CollectionEventInfoModal>();
		// Same type as collectionEventInfoModal, created with the "ThemedEventInfoModal" argument,
		// so the themed info has its own instance.
		themedEventInfoModal = InstantiateModal<CollectionEventInfoModal>("ThemedEventInfoModal");
		giftBoxGrindInfoModal = InstantiateModal<GiftBoxGrindInfoModal>();
		adTheatreInfoModal = InstantiateModal<AdTheatreInfoModal>();
		finigachaInfoModal = InstantiateModal<FinigachaInfoModal>();
	}

	/// <summary>
	/// Initialize comes before Open, so the reused modal opens with this expert's data.
	/// </summary>
	public void ShowExpertModal(Model.Expert expert)
	{
		expertModal.Initialize(expert);
		Open(expertModal);
	}

	public void ShowFacebookSignInModal(FacebookSignInModal.Data data)
	{
		facebookSignInModal.Initialize(data);
		Open(facebookSignInModal);
	}

	/// <summary>
	/// onClose is optional and goes unchanged to the modal's Initialize.
	/// </summary>
	public void ShowLockedFeatureModal(LockedFeatureModal.Data data, UnityAction onClose = null)
	{
		lockedFeatureModal.Initialize(data, onClose);
		Open(lockedFeatureModal);
	}

	public void ShowLeaguesAllTiersModal(LeaguesAllTiersModal.Data data, UnityAction onClose = null)
	{
		leaguesAllTiersModal.Initialize(data, onClose);
		Open(leaguesAllTiersModal);
	}

	/// <summary>
	/// Takes no data; Initialize is still called so the reused modal resets before it opens.
	/// </summary>
	public void ShowLeaguesInfoModal()
	{
		leaguesInfoModel.Initialize();
		Open(leaguesInfoModel);
	}

	/// <summary>
	/// Unlike most Show methods, onClose has no default here, so callers must pass one.
	/// </summary>
	public void ShowLeagueSeasonResultsModal(LeaguesHelper.LeagueSeasonRolloverData data, UnityAction onClose)
	{
		leaguesSeasonResultsModal.Initialize(data, onClose);
		Open(leaguesSeasonResultsModal);
	}

	/// <summary>
	/// ScrollToPlayer is called after Open, so scrolling happens once the modal has opened.
	/// </summary>
	public void ShowLeagueRankChangeModal(LeaguesHelper.LeagueDisplayData data, UnityEngine.Events.UnityAction onClose)
	{
		leagueRankChangeModal.Initialize(data, true, onClose);
		Open(leagueRankChangeModal);
		leagueRankChangeModal.ScrollToPlayer();
	}

	/// <summary>
	/// The kiosk modal takes only data and no close callback.
	/// </summary>
	public void ShowLeagueKioskModal(LeagueKioskModal.Data data)
	{
		leagueKioskModal.Initialize(data);
		Open(leagueKioskModal);
	}

	public void ShowConnectModal(ConnectModal.Data data, UnityAction onClose = null)
	{
		connectModal.Initialize(data, onClose);
		Open(connectModal);
	}

	/// <summary>
	/// Settings reinitializes on every open and takes no arguments.
	/// </summary>
	public void ShowSettingsModal()
	{
		settingsModal.Initialize();
		Open(settingsModal);
	}

	/// <summary>
	/// Passes the calendar data and an optional close callback to the modal.
	/// </summary>
	public void ShowShowDailyCalendarModal(DailyCalendarModal.Data data, UnityAction onClose = null)
	{
		dailyCalendarModal.Initialize(data, onClose);
		Open(dailyCalendarModal);
	}

	/// <summary>
	/// The details button opens the result details modal, whose onClose calls this method again
	/// with the same data; this resets the rewards modal and its button, so the player can move
	/// back and forth between the two.
	/// </summary>
	public void ShowTugOfWarRewardsModal(Model.TugOfWarBoardInfo.RewardData data)
	{
		tugOfWarRewardsModal.Initialize(data);
		tugOfWarRewardsModal.OnDetailsButton = () => ShowTugOfWarResultDetailsModal(data, () => ShowTugOfWarRewardsModal(data));
		Open(tugOfWarRewardsModal);
	}

	/// <summary>
	/// Callers also reach this directly; onClose decides what opens after the details close.
	/// </summary>
	public void ShowTugOfWarResultDetailsModal(Model.TugOfWarBoardInfo.RewardData data, UnityAction onClose)
	{
		tugOfWarResultDetailsModal.Initialize(data, onClose);
		Open(tugOfWarResultDetailsModal);
	}

	/// <summary>
	/// The info modal takes only an optional close callback.
	/// </summary>
	public void ShowExpertInfoModal(UnityAction onClose = null)
	{
		expertInfoModel.Initialize(onClose);
		Open(expertInfoModel);
	}

	public void ShowRivalEventRewardsModal(RivalEventRewardsModal.Data data)
	{
		rivalEventRewardsModal.Initialize(data);
		Open(rivalEventRewardsModal);
	}

	/// <summary>
	/// Takes a VipUpsellModalData value, not a nested Data type.
	/// </summary>
	public void ShowVipUpsellModal(VipUpsellModalData data)
	{
		vipUpsellModal.Initialize(data);
		Open(vipUpsellModal);
	}

	public void ShowBoxPurchaseModal(BoxPurchaseModal.Data data)
	{
		boxPurchaseModal.Initialize(data);
		Open(boxPurchaseModal);
	}

	/// <summary>
	/// Only an optional close callback goes to Initialize.
	/// </summary>
	public void ShowCustomizationInfoModal(UnityAction onClose = null)
	{
		customizationInfoModal.Initialize(onClose);
		Open(customizationInfoModal);
	}

	/// <summary>
	/// Reinitialized with the given event data on each call.
	/// </summary>
	public void ShowInactiveEventModal(InactiveEventModal.Data data)
	{
		inactiveEventModal.Initialize(data);
		Open(inactiveEventModal);
	}

	public void ShowEventEndingSoonModal(EventEndingSoonModal.Data data)
	{
		eventEndingSoonModal.Initialize(data);
		Open(eventEndingSoonModal);
	}

	/// <summary>
	/// Uses its own modal instance, separate from both info modals.
	/// </summary>
	public void ShowCollectionEventCompletedModal(CollectionEventCompletedModal.Data data)
	{
		collectionEventCompletedModal.Initialize(data);
		Open(collectionEventCompletedModal);
	}

	/// <summary>
	/// Uses the instance created without a name argument.
	/// </summary>
	public void ShowCollectionEventInfoModal(CollectionEventInfoModal.Data data)
	{
		collectionEventInfoModal.Initialize(data);
		Open(collectionEventInfoModal);
	}

	/// <summary>
	/// Uses the separately created themed instance but takes the same Data type as the collection
	/// info modal.
	/// </summary>
	public void ShowThemedEventInfoModal(CollectionEventInfoModal.Data data)
	{
		themedEventInfoModal.Initialize(data);
		Open(themedEventInfoModal);
	}

	/// <summary>
	/// Takes no data; the modal is reset and opened.
	/// </summary>
	public void ShowGiftBoxGrindInfoModal()
	{
		giftBoxGrindInfoModal.Initialize();
		Open(giftBoxGrindInfoModal);
	}

	/// <summary>
	/// Takes no data; the modal is reset and opened.
	/// </summary>
	public void ShowAdTheatreInfoModal()
	{
		adTheatreInfoModal.Initialize();
		Open(adTheatreInfoModal);
	}

	/// <summary>
	/// The data goes to Initialize before Open, as in the other methods.
	/// </summary>
	public void ShowFinigachaInfoModal(FinigachaInfoModal.Data data)
	{
		finigachaInfoModal.Initialize(data);
		Open(finigachaInfoModal);
	}
}

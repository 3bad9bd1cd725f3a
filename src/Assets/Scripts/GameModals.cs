/*
 * Owns one instance of each modal used during a match and opens them for callers such as
 * GameController. Awake creates every modal once through the base class. Each Show method then
 * re-initializes the stored instance with new data before opening it, so the same object is reused
 * for every match event. The extra-life lifeline can also be hidden and restored without being
 * closed.
 */
using Model;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameModals : BaseModals
{
	private UseExpertModal useExpertModal;

	private ExpertAnswerModal expertAnswerModal;

	private UseFriendExpertModal useFriendExpertModal;

	private AskAudienceModal askAudienceModal;

	private ExtraLifeLifelineModal extraLifeLifelineModal;

	private CelebrationModal celebrationModal;

	public void SetupUseExpertModal(List<PlayerExpert> data)
	{
		// Passes the expert list to the modal's one-time setup. It is separate from
		// ShowUseExpertModal, which only re-initializes the modal and opens it.
		this.useExpertModal.PerformOnetimeSetupLogic(data);
	}

	public void ShowUseExpertModal(UseExpertModal.Data data)
	{
		this.useExpertModal.Initialize(data);
		this.Open(this.useExpertModal);
	}

	public void ShowExpertAnswerModal(ExpertAnswerModal.Data data)
	{
		this.expertAnswerModal.Initialize(data);
		this.Open(this.expertAnswerModal);
	}

	public void ShowUseFriendExpertModal(UseFriendExpertModal.Data data)
	{
		this.useFriendExpertModal.Initialize(data);
		this.Open(this.useFriendExpertModal);
	}

	public void ShowAskAudienceModal(IList<float> data)
	{
		this.askAudienceModal.Initialize(data);
		this.Open(this.askAudienceModal);
	}

	public void ShowExtraLifeLifeline(ExtraLifeLifelineModal.Data data)
	{
		this.extraLifeLifelineModal.Initialize(data);
		this.Open(this.extraLifeLifelineModal);
	}

	public void HideExtraLifeLifeline()
	{
		this.extraLifeLifelineModal.Hide();
	}

	public void UnhideExtraLifeLifeline()
	{
		this.extraLifeLifelineModal.UnHide();
	}

	public void ShowCelebrationModal(CelebrationModal.CelebrationTheme theme, UnityAction onClose)
	{
		this.celebrationModal.Initialize(theme, onClose);
		this.Open(this.celebrationModal);
	}

	protected override void Awake()
	{
		base.Awake();
		this.useExpertModal = base.InstantiateModal<UseExpertModal>(null);
		this.expertAnswerModal = base.InstantiateModal<ExpertAnswerModal>(null);
		this.useFriendExpertModal = base.InstantiateModal<UseFriendExpertModal>(null);
		this.askAudienceModal = base.InstantiateModal<AskAudienceModal>(null);
		this.extraLifeLifelineModal = base.InstantiateModal<ExtraLifeLifelineModal>(null);
		// These fields are null until Awake runs, so the Show and Hide methods must not be called
		// before then.
		this.celebrationModal = base.InstantiateModal<CelebrationModal>(null);
	}
}

/*
 * Bundles everything the machine screen needs for one refresh: the cost, capsule counts, capsules
 * to show, remaining items for the reward picker, an optional completion reward and optional data
 * for the see-all odds view.
 */
using System.Collections.Generic;
using Model;

public struct FinigachaMachineViewData
{
	// Capsules
	public readonly ItemAmount Cost;
	public readonly int NumCapsulesRemaining;
	public readonly int NumCapsulesTotal;
	public readonly IEnumerable<FinigachaCapsuleViewData> CapsulesToVisualize;

	// Reward Picker
	public readonly IEnumerable<ItemAmountWithData> AllRemainingItemsInMachine;
	public readonly FinigachaCapsuleViewData? MachineCompleteReward;

    // See all view data
    public readonly IEnumerable<FinigachaSeeAllViewSectionData> SeeAllViewData;


    /// <summary>
    /// The lists are stored as given rather than copied, so later changes to them show through
    /// these fields.
    /// </summary>
    public FinigachaMachineViewData (
		ItemAmount cost,
		int numCapsulesRemaining,
		int numCapsulesTotal,
		List<FinigachaCapsuleViewData> capsulesToVisualize,
		List<ItemAmountWithData> allRemainingItemsInMachine,
		FinigachaCapsuleViewData? machineCompleteReward,
		List<FinigachaSeeAllViewSectionData> seeAllViewData
		)
	{
		Cost = cost;
		NumCapsulesRemaining = numCapsulesRemaining;
		NumCapsulesTotal = numCapsulesTotal;
		CapsulesToVisualize = capsulesToVisualize;

		AllRemainingItemsInMachine = allRemainingItemsInMachine;
		MachineCompleteReward = machineCompleteReward;

		SeeAllViewData = seeAllViewData;
	}

	/// <summary>
	/// The see-all view counts as enabled whenever its data is non-null, even if the list is empty.
	/// </summary>
	public bool SeeAllViewEnabled { get { return SeeAllViewData != null; } }
}

/*
 * Immutable value that carries a gift box, its BoxPreviewModal source and a location string, all
 * set only by the constructor.
 */
using UnityEngine;
using UnityEngine.Events;

public struct MysteryBoxPreviewEventData
{
	public readonly Model.GiftBox GiftBox;
	public readonly BoxPreviewModal.BoxSource Source;
	public readonly string Location;

	public MysteryBoxPreviewEventData(Model.GiftBox giftBox, BoxPreviewModal.BoxSource source, string location)
	{
		GiftBox = giftBox;
		Source = source;
		Location = location;
	}
}

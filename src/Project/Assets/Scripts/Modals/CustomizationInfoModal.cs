/*
 * Builds three example avatars, each in its own prefab container. Each one shows the local user's
 * avatar with level and league tier hidden and a given pair of cosmetic items equipped.
 */
using UnityEngine;
using UnityEngine.Events;

public class CustomizationInfoModal : GenericModal
{
	[SerializeField] private Utilities.PrefabInstantiator eventAvatarContainer;
	[SerializeField] private Utilities.PrefabInstantiator frameAvatarContainer;
	[SerializeField] private Utilities.PrefabInstantiator accessoriesAvatarContainer;
	
	public void Initialize(UnityAction closeAction)
	{
		SetCloseAndBackButtonAction(()=>Dismiss(closeAction));
		EquipItemsToAvatar(eventAvatarContainer, "frame_winter","hat_winter");
		EquipItemsToAvatar(frameAvatarContainer, "frame_generic_diamond_pink");
		EquipItemsToAvatar(accessoriesAvatarContainer);
	}

	/// <summary>
	/// Each call instantiates a new avatar in the container. The accessories container gets the
	/// default string for both items.
	/// </summary>
	private void EquipItemsToAvatar(Utilities.PrefabInstantiator instantiator, string hat = "", string frame = "")
	{
		UserAvatarDisplay display = instantiator.Instantiate<UserAvatarDisplay>();
		display.InitializeForLocalUser(false);
		display.ToggleUserLevel(false);
		display.ToggleLeagueTier(false);
		display.UpdateEquippedItems(frame, hat);
	}
}

// Stand-in for the namespace Ninja.Data (an outside library no project file declares; not available here): the game's files import it (PlayerGoalStore.cs, PlayerItemStore.cs, PlayerMetaGoalStore.cs, PlayerShopEventStockStore.cs, UserDataStore.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Ninja.Data;` in the game's assembly.
namespace Ninja.Data
{
	internal static class Placeholder
	{
	}
}

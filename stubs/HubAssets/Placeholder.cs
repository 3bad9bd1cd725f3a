// Stand-in for the namespace HubAssets (an outside library no project file declares; not available here): the game's files import it (LeaguesHelper.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using HubAssets;` in the game's assembly.
namespace HubAssets
{
	internal static class Placeholder
	{
	}
}

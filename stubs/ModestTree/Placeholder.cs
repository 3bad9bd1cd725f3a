// Stand-in for the namespace ModestTree.Util (the ModestTree utilities shipped with Zenject; not available here): the game's files import it (Leaderboard.cs, League.cs, LeagueTier.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using ModestTree.Util;` in the game's assembly.
namespace ModestTree.Util
{
	internal static class Placeholder
	{
	}
}

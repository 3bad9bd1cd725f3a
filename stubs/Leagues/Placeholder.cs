// Stand-in for the namespace Leagues (an outside library no project file declares; not available here): the game's files import it (LeaderboardUpdater.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Leagues;` in the game's assembly.
namespace Leagues
{
	internal static class Placeholder
	{
	}
}

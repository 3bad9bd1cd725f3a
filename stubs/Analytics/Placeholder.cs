// Stand-in for the namespace Analytics (an outside library no project file declares; not available here): the game's files import it (CollectionEvent.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Analytics;` in the game's assembly.
namespace Analytics
{
	internal static class Placeholder
	{
	}
}

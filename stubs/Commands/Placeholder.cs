// Stand-in for the namespace Commands (an outside library no project file declares; not available here): the game's files import it (MillionaireLogger.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Commands;` in the game's assembly.
namespace Commands
{
	internal static class Placeholder
	{
	}
}

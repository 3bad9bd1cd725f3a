// Stand-in for the namespace MillionaireAssets (an outside library no project file declares; not available here): the game's files import it (ConsoleCommands.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using MillionaireAssets;` in the game's assembly.
namespace MillionaireAssets
{
	internal static class Placeholder
	{
	}
}

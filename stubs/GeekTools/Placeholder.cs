// Stand-in for the namespace GeekTools (an outside library no project file declares; not available here): the game's files import it (ConsoleCommands.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using GeekTools;` in the game's assembly.
namespace GeekTools
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace Helper (an outside library no project file declares; not available here): the game's files import it (ResultsController.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Helper;` in the game's assembly.
namespace Helper
{
	internal static class Placeholder
	{
	}
}

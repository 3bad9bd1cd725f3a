// Stand-in for the namespace ABTest (an outside library no project file declares; not available here): the game's files import it (ResultsController.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using ABTest;` in the game's assembly.
namespace ABTest
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace LoadingUtilities (an outside library no project file declares; not available here): the game's files import it (FinigachaMachineView.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using LoadingUtilities;` in the game's assembly.
namespace LoadingUtilities
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace ViewModels (an outside library no project file declares; not available here): the game's files import it (FinigachaMachineController.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using ViewModels;` in the game's assembly.
namespace ViewModels
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace CodeStage.AntiCheat.Detectors (the CodeStage Anti-Cheat Toolkit for Unity; not available here): the game's files import it (Item.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using CodeStage.AntiCheat.Detectors;` in the game's assembly.
namespace CodeStage.AntiCheat.Detectors
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace CustomScripts (an outside library no project file declares; not available here): the game's files import it (AdTheatreView.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using CustomScripts;` in the game's assembly.
namespace CustomScripts
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace Cloud (an outside library no project file declares; not available here): the game's files import it (RatingPromptModal.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Cloud;` in the game's assembly.
namespace Cloud
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace Tweaker (an outside library no project file declares; not available here): the game's files import it (CollectionEvent.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Tweaker;` in the game's assembly.
namespace Tweaker
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace Logging (an outside library no project file declares; not available here): the game's files import it (GiftBoxGrind.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Logging;` in the game's assembly.
namespace Logging
{
	internal static class Placeholder
	{
	}
}

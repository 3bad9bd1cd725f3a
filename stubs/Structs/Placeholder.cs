// Stand-in for the namespace Structs (an outside library no project file declares; not available here): the game's files import it (ShopEventHelper.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Structs;` in the game's assembly.
namespace Structs
{
	internal static class Placeholder
	{
	}
}

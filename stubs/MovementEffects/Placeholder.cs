// Stand-in for the MEC (More Effective Coroutines) add-on, namespace MovementEffects (not available here): the game's files import it
// (CustomizationView.cs, ExpertView.cs) and use nothing from it, so it only has to exist; this internal type makes it exist for
// `using MovementEffects;` in the game's assembly.
namespace MovementEffects
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace Events (an outside library no project file declares; not available here): the game's files import it (ModalHider.cs, OfferCriteriaHelper.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Events;` in the game's assembly.
namespace Events
{
	internal static class Placeholder
	{
	}
}

// Stand-in for the namespace I2.Loc (the I2 Localization package for Unity; not available here): the game's files import it (CustomizationView.cs, EventEndingSoonModal.cs, ExpertView.cs, FinigachaInfoModal.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using I2.Loc;` in the game's assembly.
namespace I2.Loc
{
	internal static class Placeholder
	{
	}
}

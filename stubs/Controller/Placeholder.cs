// Stand-in for the namespace Controller (an outside library no project file declares; not available here): the game's files import it (ConsoleCommands.cs, MailboxMessage.cs, RivalEventRewardsModal.cs, SettingsModal.cs, TugOfWarResultDetailsModal.cs, TugOfWarRewardsModal.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using Controller;` in the game's assembly.
namespace Controller
{
	internal static class Placeholder
	{
	}
}

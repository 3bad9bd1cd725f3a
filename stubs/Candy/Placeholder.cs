// Stand-in for the namespaces Candy and Candy.CandyDebug (an outside library no project file declares; not available here): the game's files
// import them (PlayerStageDataManager.cs, PlayerRivalEventProgress.cs) and use nothing from them, so they only have to exist; this internal
// type makes both exist for `using Candy;` and `using Candy.CandyDebug;` in the game's assembly.
namespace Candy.CandyDebug
{
	internal static class Placeholder
	{
	}
}

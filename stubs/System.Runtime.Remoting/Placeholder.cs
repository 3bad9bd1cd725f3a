// Stand-in for the namespace System.Runtime.Remoting.Messaging (a .NET Framework namespace that .NET does not have; not available here): the game's files import it (MetaGoal.cs) and use nothing from it,
// so it only has to exist; this internal type makes it exist for `using System.Runtime.Remoting.Messaging;` in the game's assembly.
namespace System.Runtime.Remoting.Messaging
{
	internal static class Placeholder
	{
	}
}

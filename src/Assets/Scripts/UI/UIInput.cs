using System.Collections.Generic;

// Whether the game's UI takes input. Any part of the game may turn it off for a reason (e.g. "swrve" while an in-app message shows);
// it is on again once every reason has turned it back on.
public static class UIInput
{
	private static readonly HashSet<string> disabledReasons = new HashSet<string>();

	public static bool IsEnabled { get { return disabledReasons.Count == 0; } }

	public static void Disable(string reason)
	{
		disabledReasons.Add(reason);
	}

	public static void Enable(string reason)
	{
		disabledReasons.Remove(reason);
	}
}

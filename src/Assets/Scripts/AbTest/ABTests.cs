using System.Collections.Generic;
using UnityEngine;
using VelrilixServices.LitJson;

// A/B tests as on/off switches. A test's group comes from, in order: a local assignment made with the
// ABAssign console command (ABClear removes it), the test's setting "ab_test.<test>" in the reference
// data, the assignment RefdataUpdater got from the server. "Control" (or no group) is off, "Alt_1" is on.
public static class ABTests
{
	// The groups of a test with more than two; A is the control group.
	public enum ABTestState
	{
		A,
		B,
		C
	}

	const string LOCAL_ASSIGNMENTS_KEY = "local_ab_assignments";
	const string SETTING_PREFIX = "ab_test.";

	public static bool IsActive(string test)
	{
		return State(test) != 0;
	}

	// The test's group as a number: 0 for the control group, n for "Alt_n".
	internal static int State(string test)
	{
		var local = JsonMapper.ToObject<Dictionary<string, string>>(PlayerPrefs.GetString(LOCAL_ASSIGNMENTS_KEY, "{}"));
		string group;
		if (local != null && local.TryGetValue(test, out group)) return GroupState(group);

		var setting = SettingsStore.Get(SETTING_PREFIX + test);
		int value;
		if (setting != null && int.TryParse(setting.Value, out value)) return value;

		if (RefdataUpdater.AltCriteria != null && RefdataUpdater.AltCriteria.TryGetValue(test, out group)) return GroupState(group);
		return 0;
	}

	static int GroupState(string group)
	{
		int state;
		return group != null && group.StartsWith("Alt_") && int.TryParse(group.Substring(4), out state) ? state : 0;
	}
}

// A/B tests with more than two groups.
public static class ABTestsNonBoolean
{
	public static bool IsState(string test, int state)
	{
		return ABTests.State(test) == state;
	}

	public static bool IsState(string test, ABTests.ABTestState state)
	{
		return IsState(test, (int)state);
	}
}

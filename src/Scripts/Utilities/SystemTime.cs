using System;

// The game's clock, in UTC: the server's time once it is known (SetServerTime), else the device's.
// The ServerTime console commands move it (Travel), stop it (Freeze) and bring it back (Return).
public static class SystemTime
{
	static TimeSpan serverOffset;
	static TimeSpan travelOffset;
	static DateTime? frozenAt;

	public static bool HasServerTime { get; private set; }

	public static DateTime Now
	{
		get { return (frozenAt ?? ClockNow) + travelOffset; }
	}

	// Last midnight (UTC) of the game's clock.
	public static DateTime LastMidnight
	{
		get { return Now.Date; }
	}

	static DateTime ClockNow
	{
		get { return DateTime.UtcNow + (HasServerTime ? serverOffset : TimeSpan.Zero); }
	}

	public static void SetServerTime(DateTime serverTimeUtc)
	{
		serverOffset = serverTimeUtc - DateTime.UtcNow;
		HasServerTime = true;
		EventManager.Trigger(UtilitiesEventKeys.ServerTimeStateChange, false);
	}

	public static void RemoveServerTime()
	{
		if (!HasServerTime) return;
		HasServerTime = false;
		EventManager.Trigger(UtilitiesEventKeys.ServerTimeStateChange, false);
	}

	public static DateTime ConvertMillisToDateTimeUtc(long millisSinceEpoch)
	{
		return Gilbert.Epoch.AddMilliseconds(millisSinceEpoch);
	}

	public static void Travel(TimeSpan amount)
	{
		travelOffset += amount;
	}

	public static void Freeze()
	{
		frozenAt = ClockNow;
	}

	public static void Return()
	{
		travelOffset = TimeSpan.Zero;
		frozenAt = null;
	}
}

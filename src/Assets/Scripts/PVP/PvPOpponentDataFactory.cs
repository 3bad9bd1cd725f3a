/*
 * Builds the data for a PvP opponent: a fake level drawn near the user's own level, then a hat,
 * frame, stamp and league tier, each derived from that fake level.
 */
using Model;
using UnityEngine;

public class PvPOpponentDataFactory : OpponentDataFactory
{
	private int userLevel;
	private int userLeagueTierIndex;
	private Stage stage;
	private int gamesPlayed;

	public PvPOpponentDataFactory(int userLevel, int userLeagueTierIndex, Stage stage, int gamesPlayed)
	{
		this.userLevel = userLevel;
		this.userLeagueTierIndex = userLeagueTierIndex;
		this.stage = stage;
		this.gamesPlayed = gamesPlayed;
	}

	public Game.GameOpponentData Get()
	{
		int fakeLevel = GenerateFakeLevel(stage, userLevel);
		string hat = GenerateFakeCosmeticItem(EquippableItem.Slots.Hat, fakeLevel);
		string frame = GenerateFakeCosmeticItem(EquippableItem.Slots.Frame, fakeLevel);
		string stamp = GenerateFakeCosmeticItem(EquippableItem.Slots.Stamp, fakeLevel);
		return new Game.GameOpponentData(fakeLevel, GenerateFakeLeagueTier(fakeLevel, userLeagueTierIndex), hat, frame, stamp);
	}

	private int GenerateFakeLevel(Stage stage, int userLevel)
	{
		int minLevel = (int)(userLevel * SettingsStore.GetFloat("pvp.fake_opponent.min_level_ratio"));
		int maxLevel = (int)(userLevel * SettingsStore.GetFloat("pvp.fake_opponent.max_level_ratio"));
		// The ratios scale the user level and truncate, so level 20 with ratios 0.8 and 1.2 gives
		// 16 to 24. The draw is then held between the stage's unlock level (at least 1) and the
		// maximum level.
		return Mathf.Clamp(Gilbert.Rand.Next(minLevel, maxLevel + 1), Mathf.Max(1, stage.UnlockLevel), LevelStore.MaxLevel);
	}
}

/*
 * Holds a simulated rival's setup, fixed when the rivalry starts, plus a score and XP that advance
 * with time through Game.RivalAi. UpdateCurrentScoreAndXp recomputes those two from the start
 * values and the seed. SetUpAvatarDisplayLoadingIfNecessary fills an avatar widget, fetching the
 * profile photo when none is cached in photo.
 */
using System;
using Model;
using UnityEngine;
using Utilities;

public class RivalOpponentData
{
    /// <summary>
    /// Null until a fetch succeeds or a photo is passed in. A failed fetch leaves it null, so the
    /// next call tries again.
    /// </summary>
    private Sprite photo;

    public RivalOpponentData(string facebookId, string name, string leagueTierReference, string hat, string frame, long targetScore, long currentScore, long xp, long initialXp, DateTime rivalryStartTime, DateTime rivalryEndTime, float playerWinRateAtRivalryStart, float playerAvgCorrectQsAtRivalryStart, int scoreDistributionSeed, Sprite photo = null)
    {
        FacebookId = facebookId;
        Name = name;
        LeagueTierReference = leagueTierReference;
        Hat = hat;
        Frame = frame;
        TargetScore = targetScore;
        CurrentScore = currentScore;
        Xp = xp;
        InitialXp = initialXp;
        RivalryStartTime = rivalryStartTime;
        RivalryEndTime = rivalryEndTime;
        PlayerWinRateAtRivalryStart = playerWinRateAtRivalryStart;
        PlayerAvgCorrectQsAtRivalryStart = playerAvgCorrectQsAtRivalryStart;
        ScoreDistributionSeed = scoreDistributionSeed;
        this.photo = photo;
    }

    public string FacebookId { get; private set; }
    public string Name { get; private set; }
    public string LeagueTierReference { get; private set; }
    public string Hat { get; private set; }
    public string Frame { get; private set; }

    public long TargetScore { get; private set; }
    public long CurrentScore { get; private set; }

    public long Xp { get; private set; }
    public long InitialXp { get; private set; }

    public DateTime RivalryStartTime { get; private set; }
    public DateTime RivalryEndTime { get; private set; }

    public float PlayerWinRateAtRivalryStart { get; private set; }
    public float PlayerAvgCorrectQsAtRivalryStart { get; private set; }

    public int ScoreDistributionSeed { get; private set; }

    private int Level
    {
        // Derived from Xp, so it rises as UpdateCurrentScoreAndXp raises Xp.
        get { return LevelStore.GetLevel(Xp); }
    }
    
    private bool ShowLeagueTier
    {
        get
        {
            var leaguesFeature = FeatureStore.Get("leagues");
            // Guards LeagueTier, which needs an active league to look up the tier.
            return leaguesFeature.Enabled && !LeagueStore.All().IsEmpty() && LeaguesHelper.GetActiveLeague() != null;
        }
    }

    private Model.LeagueTier LeagueTier
    {
        get { return LeaguesHelper.GetActiveLeague().GetTierByReference(LeagueTierReference); }
    }

    private Model.Stage CurrentHUS
    {
        get { return StageStore.GetMaxUnlockedStage(Level); }
    }

    public bool UpdateCurrentScoreAndXp()
    {
        var now = SystemTime.Now;

        // Progress is computed anew from the values fixed at rivalry start and the current time,
        // not added to CurrentScore.
        Game.RivalAi.RivalProgress updatedProgress = Game.RivalAi.GetUpdatedProgress(now, RivalryStartTime, RivalryEndTime, InitialXp, TargetScore,
            PlayerWinRateAtRivalryStart, PlayerAvgCorrectQsAtRivalryStart, ScoreDistributionSeed);

        // Returns true only on a change, so callers save the rivalry only when something moved.
        if (updatedProgress.Xp != Xp || updatedProgress.CurrentScore != CurrentScore)
        {
            Xp = updatedProgress.Xp;
            CurrentScore = updatedProgress.CurrentScore;

            return true;
        }

        return false;
    }

    public void SetUpAvatarDisplayLoadingIfNecessary(UserAvatarDisplay avatar)
    {
        if (photo != null)
        {
            SetUpAvatarDisplay(avatar);
            return;
        }

        // The avatar is filled in on success and on failure alike; on failure it gets a null
        // photo.
        FacebookManager.FetchFbProfilePictureUsingBestAuthToken(
            FacebookId,
            photoTexture =>
            {
                photo = Gilbert.SpriteFromTexture2D(photoTexture);
                SetUpAvatarDisplay(avatar);
            },
            () =>
            {
                SetUpAvatarDisplay(avatar);
            },
            FacebookProfileHelper.RandomProfilePhotoPixelSize);
    }

    private void SetUpAvatarDisplay(UserAvatarDisplay avatar)
    {
        avatar.InitializeForStranger(FacebookId, Hat, Frame, false);
        avatar.ToggleUserLevel(true);
        avatar.SetAvatar(photo, false);
        avatar.SetUserName(Name);
        avatar.SetFullUserLevels(Level);

        // The league tier is shown only when the leagues feature, at least one league and an
        // active league all exist.
        if (ShowLeagueTier)
        {
            avatar.ToggleLeagueTier(true);
            avatar.SetLeagueTier(LeagueTier);
        }
        else
        {
            avatar.ToggleLeagueTier(false);
        }
    }
}

/*
 * Describes one expert loaded from JSON. Its JsonIgnore properties turn the stored reference
 * strings into objects through the translation, level info and stage stores, again on every read.
 * Star ratings come from StatInfo, where each entry gives a subject's stars from a given level
 * upward. The stat methods scan that array to find the stars at a level, the best stars for a
 * subject, or the total across subjects. MaxLevel counts the StatLevel entries of the linked level
 * info.
 */
using VelrilixServices.LitJson;
using System.Collections.Generic;

namespace Model {
  public class Expert {
    [JsonAlias("reference", false)]
    public readonly string Reference;
    [JsonAlias("name", false)]
    public readonly string NameReference;
    [JsonAlias("bio", false)]
    public readonly string BioReference;
    [JsonAlias("cool_down_minutes", false)]
    public readonly int CoolDownMinutes;
    [JsonAlias("stat_info", false)]
    public readonly ExpertStatInfo[] StatInfo;
    [JsonAlias("level_info", false)]
    public readonly string LevelInfoReference;
    [JsonAlias("unlock_stage", false)]
    public readonly string UnlockStageReference;
    [JsonAlias("sprite_info", false)]
    public readonly ColoredSprite[] SpriteInfo;
    [JsonAlias("legendary", false)]
    public readonly bool Legendary;
    [JsonAlias("gem_value", false)]
    public readonly int GemValue;

    public Expert() {

    }

    public Expert(string reference,
                  string nameReference,
                  string bioReference,
                  int coolDownMinutes,
                  ExpertStatInfo[] statInfo,
                  string levelInfoReference,
                  string unlockStageReference,
                  ColoredSprite[] spriteInfo,
                  bool legendary,
                  int gemValue) {
      Reference = reference;
      NameReference = nameReference;
      BioReference = bioReference;
      CoolDownMinutes = coolDownMinutes;
      StatInfo = statInfo;
      LevelInfoReference = levelInfoReference;
      UnlockStageReference = unlockStageReference;
      SpriteInfo = spriteInfo;
      Legendary = legendary;
      GemValue = gemValue;
    }

    [JsonIgnore]
    public Translation Name {
      get {
        return TranslationStore.Get(NameReference);
      }
    }

    [JsonIgnore]
    public Translation Bio {
      get {
        return TranslationStore.Get(BioReference);
      }
    }

    [JsonIgnore]
    public ExpertLevelInfo LevelInfo {
      get {
        return ExpertLevelInfoStore.Get(LevelInfoReference);
      }
    }

    [JsonIgnore]
    public Stage UnlockStage {
      get {
        return StageStore.Get(UnlockStageReference);
      }
    }

    /// <summary>
    /// Returns the highest Stars among entries for this subject whose Level is at most the given
    /// level. It starts from 0, so a subject with no matching entry gives 0. Subjects match by the
    /// text of their enum name. Example: entries (1 star, level 1) and (3 stars, level 4) give 1 at
    /// level 3 and 3 at level 4.
    /// </summary>
    public int GetSubjectStat(Question.SubjectType subject, int level) {
      int stat = 0;
      string subjectString = subject.ToString();
      foreach (ExpertStatInfo info in StatInfo) {
        if (info.Stars > stat && info.Level <= level && info.SubjectString == subjectString) {
          stat = info.Stars;
        }
      }
      return stat;
    }

    /// <summary>
    /// Runs the same scan as GetSubjectStat without the level limit, so it returns the subject's
    /// best star count at any level.
    /// </summary>
    public int GetMaxSubjectStat(Question.SubjectType subject) {
      int stat = 0;
      string subjectString = subject.ToString();
      foreach (ExpertStatInfo info in StatInfo) {
        if (info.Stars > stat && info.SubjectString == subjectString) {
          stat = info.Stars;
        }
      }
      return stat;
    }

    /// <summary>
    /// Adds up one value per subject. Within a subject the last matching entry in array order wins,
    /// not the largest, so the order of StatInfo changes the result. Example at level 2: subject A
    /// (2, level 1) then (3, level 2), and subject B (1, level 1), give 3 + 1 = 4.
    /// </summary>
    public int GetTotalStars(int level) {
      Dictionary<string, int> statsBySubject = new Dictionary<string, int>();
      foreach (ExpertStatInfo info in StatInfo) {
        if (info.Level <= level) {
          statsBySubject[info.SubjectString] = info.Stars;
        }
      }
      return statsBySubject.AsList()
                           .Map((star) => star.Value)
                           .Reduce((amt, val) => amt + val, 0);
    }

    public int MaxLevel() {
      // Looks up the level info again on each call. The number of StatLevel entries is taken as
      // the level count.
      return ExpertLevelInfoStore.Get(LevelInfoReference).StatLevel.Length;
    }
  }
}

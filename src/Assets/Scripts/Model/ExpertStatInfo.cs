/*
 * Gives one star rating for an expert in one subject, which applies from a given level upward. The
 * subject is stored as the text of the SubjectType name, and that is what Expert compares against.
 */
using VelrilixServices.LitJson;

namespace Model {
  public class ExpertStatInfo {
    [JsonAlias("stars", false)]
    public readonly int Stars;
    [JsonAlias("level", false)]
    public readonly int Level;
    [JsonAlias("subject_string", false)]
    public readonly string SubjectString;

    public ExpertStatInfo() { }

    public ExpertStatInfo(int stars, int level, string subjectString) {
      Stars = stars;
      Level = level;
      SubjectString = subjectString;
    }

    /// <summary>
    /// Stores the enum name text, so it matches subject.ToString() in the lookups in Expert.
    /// </summary>
    public ExpertStatInfo(int stars, int level, Question.SubjectType subject) {
      Stars = stars;
      Level = level;
      SubjectString = subject.ToString();
    }
  }
}

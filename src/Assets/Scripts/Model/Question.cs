using System;
using VelrilixServices.LitJson;

namespace Model {
  // A question as the game plays it: the row of the "questions" table that QuestionStore reads
  // (stored there from a questions pack as Factory.Question), with its subject as a SubjectType.
  public class Question : Factory.Question {
    public enum SubjectType {
      None,
      Lifestyle,
      Entertainment,
      Language,
      Science,
      SportsAndHobbies,
      ArtsAndLiterature,
      Geography,
      History
    }

    // The pack's "subject" is the subject's name ("History", "SportsAndHobbies"; case, spaces and '_' ignored).
    [JsonIgnore]
    public SubjectType Subject {
      get {
        SubjectType subject;
        string name = (SubjectString ?? string.Empty).Replace("_", string.Empty).Replace(" ", string.Empty);
        return Enum.TryParse(name, true, out subject) && Enum.IsDefined(typeof(SubjectType), subject) ? subject : SubjectType.None;
      }
    }

    // Questions of a themed (non-global) pack keep that pack's reference; global ones have none.
    [JsonIgnore]
    public bool IsThemed {
      get { return !string.IsNullOrEmpty(PackReference); }
    }
  }
}

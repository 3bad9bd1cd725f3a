/*
 * Maps one tutorial question entry from JSON, tying a game and a difficulty to a question
 * reference, and treats the constant INVALID_QUESTION_REF as marking an entry with no usable
 * question.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class FtueQuestion {
        [JsonAlias("reference", false)] public readonly string Reference;

        [JsonAlias("game", false)] public readonly int Game;
        [JsonAlias("difficulty", false)] public readonly int Difficulty;
        [JsonAlias("question_reference", false)] public readonly string QuestionReference;

        private const string INVALID_QUESTION_REF = "-1";

        public FtueQuestion() {}

        public FtueQuestion(string reference, int game, int difficulty, string questionReference) {
            Reference = reference;
            Game = game;
            Difficulty = difficulty;
            QuestionReference = questionReference;
        }

        /// <summary>
        /// Compares by string value, so only the exact sentinel counts as invalid; null or any
        /// other string counts as valid.
        /// </summary>
        [JsonIgnore]
        public bool IsValid {
            get {
                return QuestionReference != INVALID_QUESTION_REF;
            }
        }
    }
}

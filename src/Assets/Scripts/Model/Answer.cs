/*
 * Holds one answer's text and whether it is correct, read from JSON or given to the constructor.
 */
using VelrilixServices.LitJson;

namespace Model {
    public class Answer {
        [JsonAlias("text")]
        public readonly string Text;
        [JsonAlias("correct")]
        public readonly bool Correct;

        public Answer() { }
        public Answer(string text, bool correct) {
            Text = text;
            Correct = correct;
        }
    }
}

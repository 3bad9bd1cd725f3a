/*
 * Tracks one question while it is played: the tier it belongs to, a shuffled copy of its answers,
 * which answer positions are disabled, the chosen answer, the outcome and the power-ups used.
 * SetTier resets all of this and then calls SetQuestion. SetQuestion on its own resets only the
 * answer state, so Result and UsedPowerUps carry over when the question is swapped. Every index
 * here and in DisabledAnswers is a position in the shuffled Answers list, not in the question's
 * original order.
 */
using System.Collections.Generic;
using Model;

namespace Game {
    ///<summary>Object that contains answers that are randomized and corrected based powerups.</summary>
    public class ActiveQuestion {
        ///<param name="index">Index of the QuestionTier that was won for the Question.</param>
        public void SetTier(int index, QuestionTierInfo tierInfo) {
            this.Index      = index;
            this.TierInfo   = tierInfo;
            this.Result     = QuestionResult.None;
            this.UsedPowerUps = new List<string>();
            SetQuestion(tierInfo.Question);
        }
        public void SetQuestion(Question question) {
            this.Question       = question;
            // The answers are copied into a new list before the shuffle, so only the copy is
            // reordered.
            this.Answers        = new List<Answer>(question.Answers);
            this.Answers.Shuffle();
            this.DisabledAnswers = new List<int>();
            this.SelectedAnswer = null;
        }

        public void SetAnswer(Answer answer) {
            this.SelectedAnswer = answer;
            // An answer with Correct set gives Correct; any other answer gives Incorrect.
            this.Result         = answer.Correct ? QuestionResult.Correct : QuestionResult.Incorrect;
        }

        public void TimeOut() {
            this.Result = QuestionResult.TimeOut;
        }

        public void WalkAway() {
            this.Result = QuestionResult.WalkAway;
        }

        public void UsePowerUp(PowerUp powerUp) {
            UsedPowerUps.Add(powerUp.Reference); 
        }

        public List<int> AddDisabledAnswers(List<int> indices) {
            var addedIndices = new List<int>();

            foreach(var index in indices) {
                var success = AddDisabledAnswer(index);
                if(success) {
                    addedIndices.Add(index);
                }
            }
            return addedIndices;
        }

        /// <summary>
        /// An index that is already present returns false and is not stored again.
        /// AddDisabledAnswers relies on this to report only new positions: with {1} disabled, the
        /// input [1, 3] returns [3] and leaves {1, 3}.
        /// </summary>
        public bool AddDisabledAnswer(int index) {
            bool success = false;
            if(!this.DisabledAnswers.Contains(index)) {
                this.DisabledAnswers.Add(index);
                success = true;
            }
            return success;
        }

        public List<int> GetWrongAnswerIndices() {
            // Finds the incorrect answers whose shuffled position is not disabled and returns
            // those positions, each looked up with IndexOf.
            return Answers.Filter<Answer>(answer => !answer.Correct && !DisabledAnswers.Contains(Answers.IndexOf(answer))).Map(answer => Answers.IndexOf(answer));
        }

        public int CorrectAnswerIndex {
            get {
                // Gives the first correct position, or -1 when no answer is correct.
                return Answers.FindIndex(new System.Predicate<Answer>((Answer answer) => { return answer.Correct;} ));
            }
        }

        public bool InSafeZone {
            get {
                // True only in the user's first two games and below tier index 5. For example,
                // game count 1 at index 4 gives true, and index 5 gives false.
                return PlayerStats.GetUserInstance().GameCount < 2 && this.Index < 5;
            }
        }

        public List<string> UsedPowerUps { get; private set; }
        public QuestionResult Result     { get; private set; }
        public int Index                 { get; private set; }
        public QuestionTierInfo TierInfo { get; private set; }
        public List<Answer> Answers      { get; private set; }
        public List<int> DisabledAnswers { get; set; }
        public Question Question         { get; private set; }
        public Answer SelectedAnswer     { get; private set; }

        public bool ResultCorrect { get { return this.Result == QuestionResult.Correct; } }
    }
}

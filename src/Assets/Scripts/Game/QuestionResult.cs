namespace Game {
    // How the active question ended; None until it is answered, timed out or walked away from.
    public enum QuestionResult {
        None,
        Correct,
        Incorrect,
        TimeOut,
        WalkAway
    }
}

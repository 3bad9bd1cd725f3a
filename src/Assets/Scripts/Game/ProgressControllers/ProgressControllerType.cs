namespace Game
{
    // Which of GameController's progress controllers shows a mode's ladder.
    public enum ProgressControllerType
    {
        PvP,
        TargetBlaster
    }
}

namespace Game
{
    // A PvP game starts against the opponent (Versus, logged as "pvp") and goes on alone up the ladder (Climb).
    public enum PvPModePhase
    {
        Versus,
        Climb,
        PvP = Versus
    }
}

namespace Game
{
    // What the lobby hands the Game scene (Millionaire.Instance.GameParameters): the mode to play.
    public class Parameters
    {
        public Parameters(IMode mode)
        {
            Mode = mode;
        }

        public IMode Mode { get; private set; }
    }
}

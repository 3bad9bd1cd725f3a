// The show's host whose portrait GameHostDisplay shows.
public enum GameHost
{
    ChrisHarrison
}

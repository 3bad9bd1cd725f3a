// How the host is shown; the default portrait is the head-and-shoulders one.
public enum GameHostPose
{
    Default,
    HeadAndShoulders = Default
}

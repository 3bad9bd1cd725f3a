/*
 * Immutable bundle of a game host, its pose and the name to display.
 */
using Game;

public struct GameHostData
{
    public readonly GameHost Host;
    public readonly GameHostPose Pose;
    public readonly string HostName;

    public GameHostData(GameHost host, GameHostPose pose, string hostName)
    {
        Host = host;
        Pose = pose;
        HostName = hostName;
    }
}

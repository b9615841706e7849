// Stand-in for Unity's UnityEngine.Networking: LeaderboardManager imports the namespace but uses nothing from it.
namespace UnityEngine.Networking
{
    static class NetworkingStandIn { }
}

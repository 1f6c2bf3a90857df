// Stand-in for Unity's UnityEngine.SocialPlatforms (not Unity): src only names the namespace (a using), so one of its types keeps it.
namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online = 0,
        OnlineAndAway = 1,
        OnlineAndBusy = 2,
        Offline = 3,
        Playing = 4
    }
}

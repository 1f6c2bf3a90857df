// Stand-in for the Google Play Games plug-in's PlayGamesClientConfiguration and its Builder (not Google's): an empty
// configuration.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

// src names this namespace in a using directive and uses none of its types; a namespace exists only through a type.
namespace GooglePlayGames.BasicApi.SavedGame
{
    internal static class NamespaceMarker
    {
    }
}

// Stand-in for Google Play Games (GooglePlayGames.BasicApi.PlayGamesClientConfiguration): the client settings and their builder; the stand-in keeps no setting: saved games are always on.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() { return this; }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

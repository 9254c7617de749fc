// Stand-in for Google Play Games' TurnBasedMatch: only named by MatchDelegate.
namespace GooglePlayGames.BasicApi.Multiplayer {
    public class TurnBasedMatch {
    }
}

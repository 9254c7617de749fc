// Stand-in for Google Play Games' TurnBasedMatch: only named by the first commit's MatchDelegate.
namespace GooglePlayGames.BasicApi.Multiplayer {
    public class TurnBasedMatch {
    }
}

/*
 * Declares a callback that receives a turn-based match and a flag for auto-launching it.
 */
namespace GooglePlayGames.BasicApi.Multiplayer {
    public delegate void MatchDelegate (TurnBasedMatch match, bool shouldAutoLaunch);
}

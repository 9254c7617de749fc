// Stand-in for Google Play Games' Invitation: only named by the first commit's InvitationReceivedDelegate.
namespace GooglePlayGames.BasicApi.Multiplayer {
    public class Invitation {
    }
}

// Stand-in for Google Play Games' Invitation: only named by InvitationReceivedDelegate.
namespace GooglePlayGames.BasicApi.Multiplayer {
    public class Invitation {
    }
}

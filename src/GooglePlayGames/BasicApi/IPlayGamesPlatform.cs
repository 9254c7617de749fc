/*
 * Declares two callbacks: one turns a byte buffer into another, the other receives an invitation.
 */
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi {
    public delegate byte[] BufferEncrypter (bool encrypt, byte[] data);

    public delegate void InvitationReceivedDelegate (Invitation invitation, bool shouldAutoAccept);
}

/*
 * Event data for a password reset started by the title, naming the player, recovery email, reset
 * id and the user and developer ids.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleInitiatedPlayerPasswordResetEventData : PlayStreamEventBase
    {
        public string PlayerId;
        public string PlayerRecoveryEmailAddress;
        public string PasswordResetId;
        public string UserId;
        public string DeveloperId;
    }
}

/*
 * Event data for a secret key: its id and name, optional disabled, deleted and expiry values, and
 * the user and developer ids.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleSecretKeyEventData : PlayStreamEventBase
    {
        public string SecretKeyId;
        public string SecretKeyName;
        public bool? Disabled;
        public DateTime? ExpiryDate;
        public bool? Deleted;
        public string UserId;
        public string DeveloperId;
    }
}

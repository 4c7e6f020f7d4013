/*
 * Serializable push registration: an optional platform and its notification endpoint ARN.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class PushNotificationRegistration
    {
        public PushNotificationPlatform? Platform;
        public string NotificationEndpointARN;
    }
}

/*
 * Event data for a changed permissions policy, holding its name, the new policy string, and the
 * user and developer ids.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitlePermissionsPolicyChangedEventData : PlayStreamEventBase
    {
        public string PolicyName;
        public string NewPolicy;
        public string UserId;
        public string DeveloperId;
    }
}

/*
 * Event data for an updated scheduled task: its name and id, a renamed flag, and the user and
 * developer ids.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleUpdatedTaskEventData : PlayStreamEventBase
    {
        public NameIdentifier ScheduledTask;
        public bool HasRenamed;
        public string UserId;
        public string DeveloperId;
    }
}

/*
 * Event data for a started task: the scheduled task's name and id, task type, untyped parameter,
 * instance id, and the scheduling, acting and developer ids.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleStartedTaskEventData : PlayStreamEventBase
    {
        public NameIdentifier ScheduledTask;
        public string TaskType;
        public object Parameter;
        public string TaskInstanceId;
        public string ScheduledByUserId;
        public string UserId;
        public string DeveloperId;
    }
}

/*
 * Event data for a scheduled cloud script run: the task's name and id, the function name and the
 * full execution result.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleScheduledCloudScriptExecutedEventData : PlayStreamEventBase
    {
        public NameId ScheduledTask;
        public string FunctionName;
        public ExecuteCloudScriptResult CloudScriptExecutionResult;
    }
}

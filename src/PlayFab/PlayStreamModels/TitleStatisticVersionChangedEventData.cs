/*
 * Event data for a statistic's new version: its name, version number, and optional reset interval
 * and reset time.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleStatisticVersionChangedEventData : PlayStreamEventBase
    {
        public string StatisticName;
        public uint StatisticVersion;
        public StatisticResetIntervalOption? ScheduledResetInterval;
        public DateTime? ScheduledResetTime;
    }
}

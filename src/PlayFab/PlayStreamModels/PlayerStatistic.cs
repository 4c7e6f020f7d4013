/*
 * Serializable player statistic: its id, name, version and integer value.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class PlayerStatistic
    {
        public string Id;
        public int StatisticVersion;
        public int StatisticValue;
        public string Name;
    }
}

// Stand-in for the PlayFab SDK's PlayStream base types that src/PlayFab/PlayStreamModels builds on (no values are read).
namespace PlayFab.PlayStreamModels
{
    public class PlayStreamEventBase
    {
    }

    public enum MetricUnit
    {
    }

    public enum Region
    {
    }

    public enum NewsStatus
    {
    }

    public enum StatisticResetIntervalOption
    {
    }

    public enum ContinentCode
    {
    }

    public enum CountryCode
    {
    }

    public enum LoginIdentityProvider
    {
    }

    public enum PushNotificationPlatform
    {
    }
}

/*
 * Event data for a changed title limit, carrying its id, display name, unit and transaction id,
 * plus the previous and new price and value.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleLimitChangedEventData : PlayStreamEventBase
    {
        public string LimitId;
        public string LimitDisplayName;
        public MetricUnit? Unit;
        public string TransactionId;
        public double? PreviousPriceUSD;
        public double? PreviousValue;
        public double? PriceUSD;
        public double? Value;
    }
}

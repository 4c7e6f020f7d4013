/*
 * Serializable location of an event; every field can be null, so any part may be absent.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class EventLocation
    {
        public ContinentCode? ContinentCode;
        public CountryCode? CountryCode;
        public string City;
        public double? Latitude;
        public double? Longitude;
    }
}

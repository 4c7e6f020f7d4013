/*
 * Serializable player location. Unlike EventLocation, continent and country are required values,
 * while the coordinates can still be null.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class PlayerLocation
    {
        public ContinentCode ContinentCode;
        public CountryCode CountryCode;
        public string City;
        public double? Latitude;
        public double? Longitude;
    }
}

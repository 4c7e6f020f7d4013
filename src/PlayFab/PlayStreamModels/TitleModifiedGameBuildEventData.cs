/*
 * Event data for a changed game build: its id, regions, free game slots, games per host, and the
 * user and developer ids.
 */
using System.Collections.Generic;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleModifiedGameBuildEventData : PlayStreamEventBase
    {
        public string BuildId;
        public List<Region> Regions;
        public int MinFreeGameSlots;
        public int MaxGamesPerHost;
        public string UserId;
        public string DeveloperId;
    }
}

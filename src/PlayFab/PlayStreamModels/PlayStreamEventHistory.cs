/*
 * Serializable name and id pair, and a history record holding parent trigger and parent event ids
 * plus a TriggeredEvents flag.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class NameId
    {
        public string Name;
        public string Id;
    }

    [Serializable]
    public class PlayStreamEventHistory
    {
        public string ParentTriggerId;
        public string ParentEventId;
        public bool TriggeredEvents;
    }
}

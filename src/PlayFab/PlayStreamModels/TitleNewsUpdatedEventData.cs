/*
 * Event data for an updated news item: its id, title, creation date and optional status.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleNewsUpdatedEventData : PlayStreamEventBase
    {
        public string NewsId;
        public string NewsTitle;
        public DateTime DateCreated;
        public NewsStatus? Status;
    }
}

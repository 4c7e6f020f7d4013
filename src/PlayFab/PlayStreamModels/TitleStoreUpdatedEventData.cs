/*
 * Event data for an updated store: catalog version, store id, a deleted flag, and the user and
 * developer ids.
 */
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    public class TitleStoreUpdatedEventData : PlayStreamEventBase
    {
        public string CatalogVersion;
        public string StoreId;
        public bool Deleted;
        public string UserId;
        public string DeveloperId;
    }
}

/*
 * Serializable reference to an inventory item instance, its catalog item id and its catalog
 * version.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class CouponGrantedInventoryItem
    {
        public string InstanceId;
        public string ItemId;
        public string CatalogVersion;
    }
}

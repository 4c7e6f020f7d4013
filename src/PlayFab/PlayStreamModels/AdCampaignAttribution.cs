/*
 * Serializable record of an ad platform, a campaign id and the attribution time.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class AdCampaignAttribution
    {
        public string Platform;
        public string CampaignId;
        public DateTime AttributedAt;
    }
}

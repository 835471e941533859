/*
 * Each public trigger passes one TrackerEventType to Track, which only writes the type and its
 * argument to the Unity log; the product id is the argument for purchases and the two ad events
 * pass an empty string.
 */
using UnityEngine;

namespace Percent.Event
{
    /// <summary>
    /// Reports purchases and watched ads as tracking events.
    /// </summary>
    public class PercentTracker : MonoBehaviour
    {
        public void triggerInAppPurchase(string productId)
        {
            Track(TrackerEventType.IN_APP_PURCHASE, productId);
        }

        public void triggerSeeAdsInterstitial()
        {
            Track(TrackerEventType.SEE_ADS_INTERSTITIAL, string.Empty);
        }

        public void triggerSeeAdsReward()
        {
            Track(TrackerEventType.SEE_ADS_REWARD, string.Empty);
        }

        private void Track(TrackerEventType type, string arg)
        {
            Debug.Log("PercentTracker " + type + " " + arg);
        }
    }
}

/*
 * Declares plain data types for cross-promotion and badge entries, the promotion formats and
 * orientation modes, the kinds of tracking event, and a listener interface with one generic
 * callback for those events.
 */
using Percent;
using Percent.Badge;
using Percent.Event;
using UnityEngine;
using UnityEngine.SceneManagement;
 



namespace Percent
{
	// CrossPromotion Data 
	public struct CrossPromotionData
	{
		internal int gameId;
		internal PromotionType type;
		internal string[] resourceUrl;
		internal string storeUrl;
		internal int rId;
	}
	
	// Mode
    public enum Mode { VERTICAL, HORIZONTAL };


    public enum PromotionType
    {
        IMAGE,
        SLIDE,
        VIDEO,
        PLAYABLE,
        BADGE
    }
}

namespace Percent.View
{
	/// <summary>
	/// Inside Percent.View this name hides UnityEngine.ScreenOrientation, since types in the
	/// enclosing namespace are found before those brought in by using directives.
	/// </summary>
	internal enum ScreenOrientation {VERTICAL, HORIZONTAL}
}
 
namespace Percent.Event
{
	public enum TrackerEventType {
        /// <summary>
        /// STATE: 구매 했을때, Inapp 구매처리후 호출
        /// </summary>
		IN_APP_PURCHASE,
		SEE_ADS_INTERSTITIAL,
		SEE_ADS_REWARD
	};
	
	public interface ITrackingEventListener {
		void onTriggerTrackingEvent<T>(T arg);
	}
}
 
namespace Percent.Badge
{
	 // BadgeData
	public struct BadgeData { 
		internal int gameId;
		internal string iconUrl;
		internal string storeUrl;
	}
}

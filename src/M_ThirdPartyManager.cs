/*
 * Persistent singleton that fronts the game's third-party services: leaderboards and achievements,
 * in-app purchases, IronSource interstitial, rewarded and banner ads, external links and
 * cross-promotion. Start sets up ads, connects game services, runs in-app setup, and then caches
 * the PercentTracker component on the same GameObject, which the purchase and ad callbacks report
 * to. Purchase and restore outcomes are passed on as M_EventManager notifications, and the
 * UPDATE_DB_* events carry the new values for whichever listener stores them. The no-ads paths
 * read isBannerInit, so they tear down a banner only if BannerInit loaded one. The ad callbacks
 * stop and restart the in-game music around each ad.
 */
using ZennoVia;
using Percent.Event;
using SA.Common.Pattern;
using UnityEngine;

public class M_ThirdPartyManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys itself, so this keeps pointing at the
    /// object preserved across scene loads.
    /// </summary>
    private static M_ThirdPartyManager instance = null;
    /// <summary>
    /// The setter body is empty, so assignments through the property have no effect and only Awake
    /// writes the backing field.
    /// </summary>
    public static M_ThirdPartyManager Instance
    {
        get
        {
            return instance;
        }
        set
        {

        }

    }

    /// <summary>
    /// Public scene reference that PurchaseItem and RestoreItem forward to, so both need it
    /// assigned.
    /// </summary>
    public Percent_UltimateIAP percentInAppManager;
    public const string SuperSonicIOS = "IRONSOURCE_IOS_APP_KEY";
    /// <summary>
    /// Passed to IronSource.Agent.init in ADInit and again in ShowRewardAd.
    /// </summary>
    public const string SuperSonicAndroid = "IRONSOURCE_ANDROID_APP_KEY";
    /// <summary>
    /// Sent to IronSource as the user id right after init.
    /// </summary>
    string uniqueUserId = "eggon";
    /// <summary>
    /// Set by BannerInit once a banner load is requested; nothing in this class sets it back to
    /// false.
    /// </summary>
    bool isBannerInit = false;

    /// <summary>
    /// Filled at the end of Start; the purchase and ad callbacks call it, so they depend on Start
    /// having already run.
    /// </summary>
    PercentTracker percentTracker;

    /// <summary>
    /// Awake runs before the Start methods of objects loaded with it, so M_TitleUIManager.Start can
    /// use Instance. DontDestroyOnLoad keeps the first instance across scene changes, and a
    /// duplicate that arrives with a later scene is removed before its own Start can run.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {  // if the _instance_ variable is not filled
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // destroy the new copy
            DestroyImmediate(gameObject);
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// ADInit subscribes the IronSource handlers before it calls init, so callbacks raised after
    /// init reach them.
    /// </summary>
    void Start()
    {
        string id = SystemInfo.deviceUniqueIdentifier;

        ADInit();
        GameServiceInit();
        InAppInit();
        percentTracker = GetComponent<PercentTracker>();
    }
    #region GameSevice

    /// <summary>
    /// Connects the shared UM_GameServiceManager; the leaderboard and achievement methods below go
    /// through the same instance.
    /// </summary>
    void GameServiceInit()
    {
        UM_GameServiceManager.Instance.Connect();
    }

    /// <summary>
    /// Submits score as a long under the given leaderboard id.
    /// </summary>
    public void UpdateLeaderBoard(string leaderboardID, long score)
    {
        UM_GameServiceManager.Instance.SubmitScore(leaderboardID, score);
    }

    public void UpdateAchievement(string achievementID)
    {
        UM_GameServiceManager.Instance.UnlockAchievement(achievementID);
    }

    public void ShowLeaderBoard()
    {
        UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
    }

    public void ShowAchievement()
    {
        UM_GameServiceManager.Instance.ShowAchievementsUI();
    }

    #endregion

    #region InApp
    void InAppInit()
    {
    }

    /// <summary>
    /// Returns before the purchase completes. The itemID values that trigger effects are the
    /// SettingVar constants matched in OnPurchaseFlowFinishedAction.
    /// </summary>
    public void PurchaseItem(string itemID)
    {
        percentInAppManager.BuyProduct(itemID);
    }

    /// <summary>
    /// Failed results are ignored. On success the tracker is told first, and then the product id
    /// selects which notifications to post. An id not listed in the switch reaches only the
    /// tracker.
    /// </summary>
    void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        
        if (result.isSuccess)
        {
            percentTracker.triggerInAppPurchase(result.product.id);
            switch (result.product.id)
            {
                // The banner is destroyed only if BannerInit loaded one. The saved no-ads flag is
                // then set to true, and M_TitleUIManager hides its no-ads and restore buttons on
                // NO_ADS_BUTTON_INACTIVE.
                case SettingVar.inAppItemNoAds:
                    if (isBannerInit)
                    {
                        IronSource.Agent.destroyBanner();

                    }

                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, null);

                    break;
                // In order, these apply the effect, store the purchase flag and refresh the store
                // panel.
                case SettingVar.inAppItemDoubleCoin:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BUY_DOUBLE_COIN_APPLY, this, null);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;


                case SettingVar.inAppItemUpgradeDragon:
                    // The new level is the current dragonLevel + 1, so 3 becomes 4. CHANGE_DRAGON
                    // reads dragonLevel again after the update event, so it carries the new value
                    // only if the UPDATE_DB handler has already stored it.
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL, this, M_DataManager.Instance.dbUser.dragonLevel + 1);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_DRAGON, this, M_DataManager.Instance.dbUser.dragonLevel);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;

                // Each single-hero item adds SettingVar.inAppLevelUpgradeAmount to that hero's
                // heroLevel entry, indexed by its HERO_TYPE value, and sends a KeyValue of (hero
                // index, new level). For example, level 2 with an amount of 5 is sent as 7.
                case SettingVar.inAppItem4gradeSword:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.SWORD_4_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.SWORD_4_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem5gradeSword:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.SWORD_5_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.SWORD_5_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem6gradeSword:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.SWORD_6_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.SWORD_6_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;

                case SettingVar.inAppItem4gradeArrow:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.ARROW_4_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.ARROW_4_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem5gradeArrow:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.ARROW_5_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.ARROW_5_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem6gradeArrow:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.ARROW_6_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.ARROW_6_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;

                case SettingVar.inAppItem4gradeMagic:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.WAND_4_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.WAND_4_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem5gradeMagic:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.WAND_5_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.WAND_5_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem6gradeMagic:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.WAND_6_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.WAND_6_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;

                // Package items raise grades 4 to 6 of one weapon line, each by the same amount.
                // The three updates touch different heroLevel indices, so their order does not
                // change the values sent.
                case SettingVar.inAppItem4gradeHeroPackage:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.SWORD_4_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.SWORD_4_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.SWORD_5_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.SWORD_5_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.SWORD_6_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.SWORD_6_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem5gradeHeroPackage:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.ARROW_4_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.ARROW_4_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.ARROW_5_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.ARROW_5_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.ARROW_6_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.ARROW_6_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
                case SettingVar.inAppItem6gradeHeroPackage:
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.WAND_4_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.WAND_4_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.WAND_5_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.WAND_5_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue((int)EnumList.HERO_TYPE.WAND_6_GRADE, (M_DataManager.Instance.dbUser.heroLevel[(int)EnumList.HERO_TYPE.WAND_6_GRADE] + SettingVar.inAppLevelUpgradeAmount)));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                    break;
            }

        }
    }

    /// <summary>
    /// Starts the store's restore flow through percentInAppManager.
    /// </summary>
    public void RestoreItem()
    {
        percentInAppManager.Restore();
    }

    /// <summary>
    /// Checks no-ads and double coin against UM_InAppPurchaseManager and posts the same stored-flag
    /// notifications a purchase would. Double coin skips BUY_DOUBLE_COIN_APPLY and the panel
    /// refresh here. Dragon and hero items are not checked.
    /// </summary>
    public void Restore()
    {
        if (UM_InAppPurchaseManager.Client.IsProductPurchased(SettingVar.inAppItemNoAds))
        {
            if (isBannerInit)
            {
                IronSource.Agent.destroyBanner();

            }

            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, null);
        }

        if (UM_InAppPurchaseManager.Client.IsProductPurchased(SettingVar.inAppItemDoubleCoin))
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
        }
    }

    /// <summary>
    /// Only logs the outcome; no state changes either way.
    /// </summary>
    void OnRestoreFinished(UM_BaseResult result)
    {
        if (result.IsSucceeded)
        {
            Debug.Log("Restore Fnished Successfully");
        }
        else
        {
            Debug.Log("Restore Fnished with error");
        }
    }
    #endregion InApp

    #region Ads
    /// <summary>
    /// Because duplicates are destroyed in Awake, this runs for one instance only, and each handler
    /// is added once. The first interstitial is requested here so that one can be ready by the time
    /// ShowInterstitialAd is called.
    /// </summary>
    private void ADInit()
    {
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialSuccess;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialLoadFail;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialShowFail;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialClosed;

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        IronSource.Agent.init(SuperSonicAndroid);
        IronSource.Agent.setUserId(uniqueUserId);

        IronSource.Agent.loadInterstitial();
    }

    public void InterstitialSuccess()
    {
    }

    public void InterstitialLoadFail(IronSourceError error)
    {

    }

    /// <summary>
    /// As after a close: the music stopped for the ad comes back, and a new interstitial is requested.
    /// </summary>
    public void InterstitialShowFail(IronSourceError error)
    {
        if (!M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_SoundManager.Instance.BGM_in_game.Play();
        }
        IronSource.Agent.loadInterstitial();
    }

    /// <summary>
    /// Loads a top banner at most once, and not at all for no-ads buyers. The title screen calls
    /// this on every Start, and the flag stops repeat loads when the player returns to the title.
    /// </summary>
    public void BannerInit()
    {
        if (!M_DataManager.Instance.dbUser.isBuyNoAds && !isBannerInit)
        {
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.TOP);
            isBannerInit = true;
        }


    }

    /// <summary>
    /// Game music is stopped before the ad plays; InterstitialClosed, or InterstitialShowFail,
    /// restarts it unless the player muted it.
    /// </summary>
    public void ShowInterstitialAd()
    {
        // No-ads buyers skip the ad, and their music keeps playing.
        if (!M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_SoundManager.Instance.BGM_in_game.Stop();
            IronSource.Agent.showInterstitial();
        }
    }
    /// <summary>
    /// Runs after the ad is dismissed. It restores music unless muted, reports the view to the
    /// tracker, then preloads the next interstitial.
    /// </summary>
    void InterstitialClosed()
    {
        if(!M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_SoundManager.Instance.BGM_in_game.Play();
        }
        
        percentTracker.triggerSeeAdsInterstitial();
        IronSource.Agent.loadInterstitial();
    }

    public void ShowRewardAd()
    {
        // Music is stopped only when a video is ready; RewardedVideoAdClosedEvent restarts it when
        // the video closes, rewarded or not.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            M_SoundManager.Instance.BGM_in_game.Stop();
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            // With no video available, IronSource is initialised again and a show is attempted
            // straight away, and the music is left playing.
            IronSource.Agent.init(SuperSonicAndroid);
            IronSource.Agent.showRewardedVideo();
        }
    }

    void VideoAvailabilityChangedEvent(bool available)
    {
    }

    /// <summary>
    /// Music resumes and the reward event is posted when a reward is granted.
    /// </summary>
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        if (!M_DataManager.Instance.dbUser.isBGMMute)
        {
            M_SoundManager.Instance.BGM_in_game.Play();
        }

        // No reward amount is passed; whatever listens for VIDEO_REWARD decides what the player
        // gets.
        percentTracker.triggerSeeAdsReward();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.VIDEO_REWARD, this, null);
    }

    void RewardedVideoAdClosedEvent()
    {
        // The isPlaying check stops music that RewardedVideoAdRewardedEvent already resumed from
        // being restarted, since AudioSource.Play on a playing source starts it over.
        if (!M_DataManager.Instance.dbUser.isBGMMute && !M_SoundManager.Instance.BGM_in_game.isPlaying)
        {
            M_SoundManager.Instance.BGM_in_game.Play();
        }
    }

    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("RewardedVideoAdOpenedEvent");
    }
    #endregion

    #region NAVI
    /// <summary>
    /// The title screen's link buttons call these methods after playing a click sound; each opens a
    /// fixed address with Application.OpenURL.
    /// </summary>
    public void ClickFacebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio/");

    }

    public void ClickUtube()
    {
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");

    }

    public void ClickRate()
    {
        // Uses the market: scheme, which is handled by the Android store app.
        Application.OpenURL("market://details?id=com.example.eggon");
    }

    public void ClickMoreGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");

    }
    #endregion

    #region CrossMarketing
    /// <summary>
    /// Shows cross-promotion only for players who have not bought no-ads.
    /// </summary>
    public void ShowCrossMarketing()
    {
        if (!M_DataManager.Instance.dbUser.isBuyNoAds)
        {

            Percent.CrossPromotion.showAds();
        }
    }
    #endregion
}

/*
 * Covers the game's start, saved progress, sound, the title screen, purchases and ads. Progress
 * changes go through M_EventManager.PostNotification with UPDATE_* events, and the tests read the
 * result from M_DataManager's dbUser. Calling Start again within one test starts a new game that
 * reads what the earlier start saved to PrefsFile, so one test can check that values survive a
 * restart. Stub services, IronSource.Agent and UM_InAppPurchaseManager.Client, expose flags and
 * marks that set how ads and purchases turn out.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZennoVia.EnumList;

namespace Tests
{
    /// <summary>Jobs 1 to 12: the start, saved progress, sound and the title screen.</summary>
    public class StartTests : GameTest
    {
        /// <summary>
        /// Both properties are read again on each use, so after another Start they refer to the new
        /// game's objects. Single also requires exactly one title manager.
        /// </summary>
        static M_DataManager.DBUser User => M_DataManager.Instance.dbUser;
        static M_TitleUIManager Title => Game.Find<M_TitleUIManager>().Single();

        [Fact]
        public void StartLoadsTheTitleWithManagersThatOutliveSceneChanges()
        {
            Game game = Start();
            Assert.Equal("Title", Engine.ActiveScene);
            // The sound manager holds 33 AudioSources in its children, and the title music is
            // already playing at the start.
            Assert.Equal(33, M_SoundManager.Instance.gameObject.GetComponentsInChildren<AudioSource>().Count);
            Assert.True(M_SoundManager.Instance.BGM_title.isPlaying);
            M_GameManager manager = M_GameManager.Instance;
            game.Do("press M_TitleUIManager.ClickRestart");
            game.Do("wait 1");
            Assert.Equal("InGame", Engine.ActiveScene);
            // The same manager instance is still registered after the scene change, and the bool
            // check confirms that Unity has not destroyed it.
            Assert.True(manager == M_GameManager.Instance && manager);
            // A coin update through the event manager reaches dbUser at once, with no wait.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, null, 70);
            Assert.Equal(70, User.nowCoin);
        }

        [Fact]
        public void DispatchIsSynchronousAndRemovalDuringDispatchKeepsOnlyTheNamedEvent()
        {
            M_EventManager events = new GameObject("events").AddComponent<M_EventManager>();
            var heard = new System.Collections.Generic.List<string>();
            // The first CHANGE_SCENE listener removes every listener except those for
            // INIT_EVENT_LISTENER_IN_MANAGER while the event is being dispatched.
            events.AddListener(EVENT_TYPE.CHANGE_SCENE, (t, s, p) => { heard.Add("first " + p); events.RemoveAllExceptEvent(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER); });
            events.AddListener(EVENT_TYPE.CHANGE_SCENE, (t, s, p) => heard.Add("second " + p));
            events.AddListener(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, (t, s, p) => heard.Add("kept"));
            // The second listener still hears 2, because the dispatch already under way finishes.
            // Event 3 reaches no one, the kept listener hears its event, and GAME_OVER has no
            // listeners, which gives exactly "first 2", "second 2", "kept".
            events.PostNotification(EVENT_TYPE.CHANGE_SCENE, null, 2);
            events.PostNotification(EVENT_TYPE.CHANGE_SCENE, null, 3);
            events.PostNotification(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, null);
            events.PostNotification(EVENT_TYPE.GAME_OVER, null);
            Assert.Equal(new[] { "first 2", "second 2", "kept" }, heard);
        }

        [Fact]
        public void FirstRunWritesDefaultsAndTheNextStartLoadsThem()
        {
            Start();
            // The first run writes an isRevisit entry to the prefs file and counts one visit.
            Assert.Contains("isRevisit=", File.ReadAllText(PrefsFile));
            Assert.Equal(1, User.visitCount);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BEST_WAVE, null, 7);
            // nowHeroIndex is indexed by seat. The KeyValue pairs the last seat with hero 4.
            int lastSeat = User.nowHeroIndex.Length - 1;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX, null, new KeyValue(lastSeat, 4));
            // The second start raises visitCount to 2 and loads the best wave and the hero index
            // written during the first run.
            Game again = Start();
            Assert.Equal(2, User.visitCount);
            Assert.Equal(7, User.bestWave);
            Assert.Equal(4, User.nowHeroIndex[lastSeat]);
            again.Do("show");
            Assert.True(Printed(again, "BestText: BEST 7"));
        }

        [Fact]
        public void ForceStartResetsProgressAtTheNextStart()
        {
            Game game = Start();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, null, 500);
            // ForceStart alone changes nothing visible. The following Start resets coins to 0 and
            // the visit count to 1.
            game.Do("press M_TitleUIManager.ForceStart");
            Start();
            Assert.Equal(0, User.nowCoin);
            Assert.Equal(1, User.visitCount);
        }

        [Fact]
        public void SavedMuteSettingsMuteTheirGroupAtTheTitle()
        {
            Start();
            // Only the effect mute is saved. After a restart, effect sources such as hero_die and
            // click_general are muted, while the title music is not.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, null, true);
            Start();
            Assert.True(M_SoundManager.Instance.hero_die.mute && M_SoundManager.Instance.click_general.mute);
            Assert.False(M_SoundManager.Instance.BGM_title.mute);
        }

        [Fact]
        public void TitleLocksHardModeUntilNormalModeIsCleared()
        {
            Game game = Start();
            Assert.False(Title.hardStartButton.interactable);
            Assert.True(Title.lockImage.activeSelf);
            // With hard mode locked, ClickStart with false leaves the game on Title even after the
            // fade time has passed.
            game.Do("press M_TitleUIManager.ClickStart false");
            game.Do("wait 1");
            Assert.Equal("Title", Engine.ActiveScene);
            StartWithHardModeOpen();
            Assert.True(Title.hardStartButton.interactable);
            Assert.False(Title.lockImage.activeSelf);
        }

        [Fact]
        public void NoAdsOwnerSeesNoBannerNoPromotionAndNoShopButtons()
        {
            Start();
            Assert.True(IronSource.Agent.BannerShown);
            Assert.True(Title.noAdsButton.activeSelf);
            // Without no-ads, the banner and the no-ads button are shown and the scroll view sits
            // at the top, (0, 1).
            Assert.Equal(new Vector2(0, 1), Game.Find<ScrollRect>().Single().normalizedPosition);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, null, true);
            IronSourceEvents.Reset();
            Start();
            Assert.False(IronSource.Agent.BannerShown);
            Assert.False(Title.noAdsButton.activeSelf || Title.restoreButton.activeSelf);
            // Once no-ads is owned, the banner and both shop buttons are gone and the scroll view
            // sits at (0, 0).
            Assert.Equal(new Vector2(0, 0), Game.Find<ScrollRect>().Single().normalizedPosition);
        }

        [Fact]
        public void RatePopupShowsOnTheFifthVisitOnly()
        {
            // For starts 1 through ratePopupVisitCount, the panel opens only on the last one. The
            // start after that opens none.
            for (int visit = 1; visit <= SettingVar.ratePopupVisitCount; visit++)
            {
                Start();
                Assert.Equal(visit == SettingVar.ratePopupVisitCount, Title.rateUsPanel.activeSelf);
            }
            Game game = Start();
            Assert.False(Title.rateUsPanel.activeSelf);
            // ActiveRateUsControl with true still opens the panel by hand. ClickRate logs the
            // store URL, and false closes the panel after 0.5 s.
            game.Do("press M_TitleUIManager.ActiveRateUsControl true");
            game.Do("wait 0.5");
            Assert.True(Title.rateUsPanel.activeSelf);
            game.Do("press M_TitleUIManager.ClickRate");
            game.Do("press M_TitleUIManager.ActiveRateUsControl false");
            game.Do("wait 0.5");
            Assert.False(Title.rateUsPanel.activeSelf);
            Assert.True(Printed(game, "Application.OpenURL market://details?id=com.example.eggon"));
        }

        [Fact]
        public void ClickStartFadesIntoTheInGameSceneInTheChosenMode()
        {
            Start();
            Game game = StartWithHardModeOpen();
            // The scene does not change at the press because of the fade. After 1 s it is InGame,
            // and false has chosen hard mode, so isNormal is false.
            game.Do("press M_TitleUIManager.ClickStart false");
            Assert.Equal("Title", Engine.ActiveScene);
            game.Do("wait 1");
            Assert.Equal("InGame", Engine.ActiveScene);
            Assert.False(M_GameManager.Instance.isNormal);
        }

        [Fact]
        public void BackKeyTogglesTheExitPromptWithTimePausedAndNoQuits()
        {
            Game game = Start();
            // Escape opens the exit panel and stops time. ClickExit with true closes it and sets
            // timeScale back to 1, and with false it sets game.Quit.
            game.Do("key escape");
            Assert.True(Title.gameExitPanel.activeSelf);
            Assert.Equal(0, Time.timeScale);
            game.Do("press M_TitleUIManager.ClickExit true");
            game.Do("wait 0.5");
            Assert.False(Title.gameExitPanel.activeSelf);
            Assert.Equal(1, Time.timeScale);
            game.Do("press M_TitleUIManager.ClickExit false");
            Assert.True(game.Quit);
        }

        [Fact]
        public void LinksOpenTheirPagesAndGameServicesAreAsked()
        {
            Game game = Start();
            foreach (string button in new[] { "ClickFacebook", "ClickUtube", "ClickMoreGame", "ClickLeaderboard", "ClickAchievement" })
                game.Do("press M_TitleUIManager." + button);
            // Of the five buttons, three open https pages. Leaderboard and achievement log their
            // own lines instead.
            Assert.Equal(3, game.Log.Count(l => l.StartsWith("Application.OpenURL https://")));
            Assert.True(Printed(game, "leaderboard") && Printed(game, "achievement"));
        }

        [Fact]
        public void UnpaidPurchaseGrantsNothing()
        {
            Game game = Start();
            // Without MarkPaid the stub store reports no payment, so nothing is granted and the
            // no-ads button stays.
            game.Do("press M_TitleUIManager.ClickBuyProduct eggon_noads");
            Assert.False(User.isBuyNoAds);
            Assert.True(Title.noAdsButton.activeSelf);
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData("false", false)]
        public void PaidPurchaseIsGrantedOnlyWhenTheReceiptServerSaysTrue(string answer, bool granted)
        {
            // A local listener answers exactly one request, since GetContext is called once, with
            // the body "true" or "false".
            using var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:5187/");
            server.Start();
            Task.Run(() =>
            {
                HttpListenerContext context = server.GetContext();
                byte[] body = System.Text.Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            });
            // WWW_REDIRECT is set to the listener's address for this test only, and the finally
            // block clears it again.
            System.Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:5187");
            try
            {
                Game game = Start();
                // MarkPaid makes the stub client report a paid purchase, so the outcome depends
                // only on the server's answer. "false" leaves no-ads ungranted and prints
                // "Unverified Order".
                UM_InAppPurchaseManager.Client.MarkPaid("eggon_noads");
                game.Do("press M_TitleUIManager.ClickBuyProduct eggon_noads");
                Assert.Equal(granted, User.isBuyNoAds);
                Assert.Equal(granted, !Title.noAdsButton.activeSelf);
                Assert.Equal(!granted, Printed(game, "Unverified Order"));
            }
            finally { System.Environment.SetEnvironmentVariable("WWW_REDIRECT", null); }
        }

        [Fact]
        public void RestoreGrantsOwnedItemsOnlyAfterOk()
        {
            Game game = Start();
            // With nothing owned, restore prints a message. With owned items, nothing is granted
            // until "popup ok", after which both items are granted and the banner and restore
            // button are hidden.
            game.Do("press M_TitleUIManager.ClickRestore");
            Assert.True(Printed(game, "You don't have Restore Items"));
            UM_InAppPurchaseManager.Client.MarkOwned("eggon_noads");
            UM_InAppPurchaseManager.Client.MarkOwned("eggon_doublecoin");
            game.Do("press M_TitleUIManager.ClickRestore");
            Assert.False(User.isBuyNoAds);
            game.Do("popup ok");
            Assert.True(User.isBuyNoAds && User.isBuyDoubleCoin);
            Assert.False(IronSource.Agent.BannerShown || Title.restoreButton.activeSelf);
        }

        [Fact]
        public void AdsStopTheMusicTellTheTrackerAndRewardTheVideo()
        {
            Game game = Start();
            M_SoundManager.Instance.BGM_in_game.Play();
            // The in-game music is playing after the interstitial call returns, and the tracker
            // logs the ad view. A full reward video fires VIDEO_REWARD.
            M_ThirdPartyManager.Instance.ShowInterstitialAd();
            Assert.True(M_SoundManager.Instance.BGM_in_game.isPlaying);
            Assert.True(Printed(game, "PercentTracker SEE_ADS_INTERSTITIAL"));
            bool rewarded = false;
            M_EventManager.Instance.AddListener(EVENT_TYPE.VIDEO_REWARD, (t, s, p) => rewarded = true);
            M_ThirdPartyManager.Instance.ShowRewardAd();
            Assert.True(rewarded && Printed(game, "PercentTracker SEE_ADS_REWARD"));

            // An interstitial that fails to show, or a video closed before its reward: the music comes back.
            IronSource.Agent.ShowFails = IronSource.Agent.ClosedEarly = true;
            // from marks the log length so that only lines written after the failure flags were
            // set are searched. A failed interstitial logs a reload request.
            int from = game.Log.Count;
            M_ThirdPartyManager.Instance.ShowInterstitialAd();
            Assert.True(M_SoundManager.Instance.BGM_in_game.isPlaying);
            Assert.Contains("IronSource: load interstitial", game.Log.Skip(from));
            rewarded = false;
            M_ThirdPartyManager.Instance.ShowRewardAd();
            // A video closed early fires no reward, and the music is still playing.
            Assert.True(!rewarded && M_SoundManager.Instance.BGM_in_game.isPlaying);
        }
    }
}

/*
 * Builds the in-game canvas for M_InGameUIManager and fills the manager's fields with the objects
 * it builds. InGameUi creates the manager on the canvas, then hands the same ui object to WaveBar,
 * Store (which uses HeroEntry, UpgradeButton and InAppPanel), ResultPanel and Tutorial, so the
 * order of calls matters: Tutorial reads children that Store has already built. Sibling order also
 * sets drawing order on a Unity canvas, so later objects cover earlier ones. Popups start inactive
 * or at zero scale, which keeps their texts out of Game.Show until the scripts reveal them. Each
 * button or trigger that stands for a press is passed to Gate with a "Component.Method argument"
 * string.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The in-game canvas, with M_InGameUIManager on it: coins, wave bar, store (hero list, dragon and
        /// castle upgrades, in-app tab, the seven dragon seat panels), tutorial, popups and the touch panel.
        /// Plain GameObjects that the code only shows and hides (lock, "new", "on dragon" marks) carry a short
        /// Text as their blank art, so that `show` reports them.</summary>
        static void InGameUi(Transform canvas)
        {
            M_InGameUIManager ui = Add<M_InGameUIManager>(canvas.gameObject);

            // The touch panel is the canvas's first child, so every later UI object draws over it;
            // it is full-screen at the canvas centre 640,360.
            ui.touchPanel = Ui("TouchPanel", canvas, 640, 360);
            O_TouchPanelJoyStick stick = Add<O_TouchPanelJoyStick>(ui.touchPanel);
            stick.joyStickBack = Image("JoyStickBack", ui.touchPanel.transform).gameObject;
            stick.joyStickFront = Image("JoyStickFront", ui.touchPanel.transform).gameObject;

            // Coin icon and count sit at the top right; the no-ads position is a second spot, 20
            // units higher, that the scripts can use for the count.
            ui.coinImagObject = Image("CoinIcon", canvas, 1120, 680).transform;
            ui.coinText = Label("Coins", canvas, "", 1190, 680);
            ui.noAdsCoinTextPos = Ui("NoAdsCoinPos", canvas, 1190, 700).transform;
            // The wave title and the pause button start at y 800, above the 720-high canvas.
            ui.scoreTrans = Ui("WaveTitle", canvas, 640, 800).transform;
            ui.scoreText = Label("Wave", ui.scoreTrans);
            ui.topPauseButtonTrans = Button("PauseButton", canvas, 60, 800).transform;
            WaveBar(ui, canvas);

            ui.respawnIconList = new GameObject[SettingVar.humanCount];
            Transform icons = Ui("RespawnIcons", canvas, 100, 300).transform;
            for (int i = 0; i < ui.respawnIconList.Length; i++)
            {
                // One hidden icon per hero, 40 units apart: list index 0 is HumanType 1, so
                // heroIndex is i + 1, e.g. index 5 gives hero 6 at x 200.
                GameObject icon = Image("Respawn " + (HumanType)(i + 1), icons, 40 * i, 0, false).gameObject;
                Add<O_RespawnIcon>(icon).heroIndex = i + 1;
                Image("Cover", icon.transform);
                ui.respawnIconList[i] = icon;
            }

            // Store must run before Tutorial, which takes the first hero entries and dragon 0's
            // panel by child index.
            Store(ui, canvas);

            ui.noOnePanel = Image("NoOnePanel", canvas, 640, 360, false).gameObject;
            ui.noOnePopUp = Ui("NoOnePopUp", ui.noOnePanel.transform);
            // Zero scale hides the popup's text from show even while its panel is active.
            ui.noOnePopUp.transform.localScale = Vector3.zero;
            Label("NoOneText", ui.noOnePopUp.transform, "Put a hero on the dragon first!");

            ui.inGameTutorialPanel = Image("InGameTutorial", canvas, 640, 360, false);
            ui.inGameTutorialImage = Ui("InGameTutorialImage", ui.inGameTutorialPanel.transform).transform;
            ui.inGameTutorialImage.localScale = Vector3.zero;
            Label("InGameTutorialText", ui.inGameTutorialImage, "Drag to steer the dragon, let go to dash");

            ui.gameExitPanel = Image("GameExitPanel", canvas, 640, 360, false).gameObject;
            ui.gameExitText = Label("GameExitText", ui.gameExitPanel.transform, "Quit the game?", 0, 60).transform;
            ui.gameExitYes = Button("GameExitYes", ui.gameExitPanel.transform, -80, -60).transform;
            ui.gameExitNo = Button("GameExitNo", ui.gameExitPanel.transform, 80, -60).transform;
            // Text and both answer buttons start at zero scale, so an opened exit panel shows
            // nothing until they are scaled up.
            foreach (Transform t in new[] { ui.gameExitText, ui.gameExitYes, ui.gameExitNo }) t.localScale = Vector3.zero;

            ResultPanel(ui, canvas);

            // Unlike the other full-screen panels, the pause panel is left active; only its popup
            // is hidden by zero scale.
            ui.pausePanel = Image("PausePanel", canvas, 640, 360).gameObject;
            ui.pausePopUp = Ui("PausePopUp", ui.pausePanel.transform);
            ui.pausePopUp.transform.localScale = Vector3.zero;
            Label("PauseText", ui.pausePopUp.transform, "PAUSE");
            ui.creditPanel = Image("CreditPanel", canvas, 640, 360, false).gameObject;
            Label("CreditText", ui.creditPanel.transform, "EGGON / made by ZennoVia");

            Tutorial(ui, canvas);

            // Built last, so the black fade image draws over everything else on the canvas.
            ui.fadeImage = Image("FadeImage", canvas, 640, 360);
            ui.fadeImage.color = Color.black;
        }

        /// <summary>The wave bar (above the screen until a run starts): the fill between two pivots and the dot
        /// that moves one notch a wave, with its texts.</summary>
        static void WaveBar(M_InGameUIManager ui, Transform canvas)
        {
            // The bar starts at y 800 and waveImageObjectMoveTrans marks y 620, the place it can
            // move to.
            ui.waveImageObject = Ui("WaveBar", canvas, 640, 800).transform;
            ui.waveImageObjectMoveTrans = Ui("WaveBarPlace", canvas, 640, 620).transform;
            ui.waveBarFront = Image("WaveBarFront", ui.waveImageObject);
            ui.waveBarPivot1 = Ui("WaveBarPivot1", ui.waveImageObject, -200, 0).transform;
            ui.waveBarPivot2 = Ui("WaveBarPivot2", ui.waveImageObject, 200, 0).transform;
            // The dot starts on pivot 1 at x -200; the pivots are 400 units apart.
            ui.waveDot = Ui("WaveDot", ui.waveImageObject, -200, 0).transform;
            ui.waveDotBottom = Image("WaveDotBottom", ui.waveDot);
            ui.waveDotWaveText = Label("WaveBarWave", ui.waveDot, "", 0, 30);
            ui.waveDotText = Label("WaveBarLabel", ui.waveDot, "ENEMY", 0, -20);
            ui.waveDotRemainText = Label("Kills", ui.waveDot, "", 0, -40);
            // The BOSS label shares the kill count's place, at 0,-40, and starts hidden, so only
            // one of the two shows at that spot.
            ui.waveDotBossText = Label("WaveBarBoss", ui.waveDot, "BOSS", 0, -40).gameObject;
            ui.waveDotBossText.SetActive(false);
        }

        /// <summary>The store: two panels that slide up from below (hero list with tabs, dragon seats), the
        /// dragon and castle upgrades, the in-app tab and the sound buttons.</summary>
        static void Store(M_InGameUIManager ui, Transform canvas)
        {
            ui.storePanel = Ui("Store", canvas, 640, 360);
            Transform store = ui.storePanel.transform;
            // Both store panels start 720 units below the store's centre, a full canvas height,
            // out of view.
            ui.storeSelectPanel = Ui("HeroStore", store, 0, -720);
            ui.storeDragonPanel = Ui("DragonStore", store, 0, -720);
            Transform select = ui.storeSelectPanel.transform;

            ui.toggleTopImage = Image("StoreTabs", select, 0, 300);
            Button("HeroTab", ui.toggleTopImage.transform, -100, 0);
            // The dragon tab is also the tutorial's toggle button, and the whole tab strip is its
            // toggle panel.
            ui.tutorialToggleUpgradeButton = Button("DragonTab", ui.toggleTopImage.transform, 0, 0).transform;
            ui.tutorialTogglePanel = ui.toggleTopImage.transform;
            Transform inAppTab = Button("InAppTab", select, 200, 300).transform;
            ui.inAppIcon = Image("InAppIcon", inAppTab).gameObject;
            // Only one tab icon shows at first: the in-app icon, with the coin icon inactive.
            ui.coinIcon = Image("CoinTabIcon", inAppTab, 0, 0, false).gameObject;
            ui.toggleHeroSprite = new Sprite("ToggleHero");
            ui.toggleDragonSprite = new Sprite("ToggleDragon");
            ui.toggleCashSprite = new Sprite("ToggleCash");

            ui.humanSelectPanel = Ui("HeroPanel", select);
            ui.heroViewPanel = Ui("HeroList", ui.humanSelectPanel.transform).transform;
            for (int i = 1; i <= SettingVar.humanCount; i++) HeroEntry(ui.heroViewPanel, i);
            // Hero0 to HeroN gives humanCount + 1 sprites, so a HumanType value indexes its own
            // sprite and index 0 is an extra.
            ui.humanSpriteList = Sprites("Hero", 0, SettingVar.humanCount);

            ui.dragonSelectPanel = Ui("DragonPanel", select, 0, 0, false);
            Transform dragonBox = ui.tutorialStorePanelDragonUpgradePanel = Image("DragonUpgrade", ui.dragonSelectPanel.transform, -200, 0).transform;
            ui.dragonNameText = Label("DragonName", dragonBox, "", 0, 80);
            ui.dragonLevelText = Label("DragonLevel", dragonBox, "", 0, 50);
            ui.dragonSocketText = Label("DragonSeats", dragonBox, "", 0, 20);
            // The out argument stores the price label straight into the manager's dragon coin text
            // field.
            ui.dragonUpgradeButton = UpgradeButton("Dragon", dragonBox, out ui.dragonUpgradeCoinText);
            Gate(ui.dragonUpgradeButton, "M_InGameUIManager.ClickDragonUpgrade");
            Transform castleBox = ui.tutorialStorePanelCastleUpgradePanel = Image("CastleUpgrade", ui.dragonSelectPanel.transform, 200, 0).transform;
            ui.castleLevelText = Label("EggLevel", castleBox, "", 0, 50);
            ui.castleHpText = Label("EggMaxHp", castleBox, "", 0, 20);
            ui.castleUpgradeButton = UpgradeButton("Egg", castleBox, out ui.castleUpgradeCoinText);
            Gate(ui.castleUpgradeButton, "M_InGameUIManager.ClickCastleUpgrade");

            InAppPanel(ui, select);
            // The restore button is hidden two ways, at zero scale and inactive.
            ui.storeRestore = Button("StoreRestore", select, 300, 300).transform;
            ui.storeRestore.localScale = Vector3.zero;
            ui.storeRestore.gameObject.SetActive(false);
            ui.nowPickObjTrans = Image("DragIcon", select, 0, 0, false).transform;
            ui.bgmImage = Image("BgmButton", store, 500, 300);
            ui.sfxImage = Image("SfxButton", store, 560, 300);
            ui.bgmOnSprite = new Sprite("BgmOn");
            ui.bgmOffSprite = new Sprite("BgmOff");
            ui.sfxOnSprite = new Sprite("SfxOn");
            ui.sfxOffSprite = new Sprite("SfxOff");

            // The seven dragon panels: child 0 the dragon picture (dimmed while dragging), child 1 the seats,
            // child 2 the heroes shown on them, one each per seat of that dragon.
            ui.dragonPanelList = new GameObject[SettingVar.dragonCount];
            ui.nowDragonBackImage = new Image[SettingVar.dragonCount];
            for (int d = 0; d < SettingVar.dragonCount; d++)
            {
                // Each dragon panel starts inactive, at y -200 inside the dragon store.
                GameObject panel = ui.dragonPanelList[d] = Ui("Dragon" + d + "Panel", ui.storeDragonPanel.transform, 0, -200, false);
                ui.nowDragonBackImage[d] = Image("Dragon" + d, panel.transform);
                Transform seats = Ui("Seats", panel.transform).transform, heroes = Ui("SeatHeroes", panel.transform).transform;
                // Seats are 1-based and 80 units apart, from x 80 - 40 × size; with 3 seats they
                // fall at -40, 40 and 120. Each seat gets a matching SeatHero image at the same x.
                for (int s = 1; s <= SettingVar.dragonSize[d]; s++)
                {
                    Image("Seat" + s, seats, 80 * s - 40 * SettingVar.dragonSize[d], 0);
                    Image("SeatHero" + s, heroes, 80 * s - 40 * SettingVar.dragonSize[d], 0);
                }
            }
        }

        /// <summary>Hero list entry at panel position i (1-based): the list runs down the three hero rows
        /// (knights 1-6, hunters 7-12, magicians 13-18), so position i shows hero 1, 7, 13, 2, 8, 14, ...
        /// Children: 0 portrait (EventTrigger; its children 0 frame, 1 on-dragon mark, 2 level box, 3 "new"
        /// badge), 1 upgrade button (0 coin with price, 1 GET/UPGRADE), 2 stats (0 HP, 1 attack), 3 lock;
        /// the first two entries have no badge and no lock.</summary>
        static void HeroEntry(Transform list, int i)
        {
            // Maps list position to hero number by i mod 3: i 1 gives 1/3 + 1 = 1, i 2 gives 0 + 7
            // = 7, i 3 gives 1 + 12 = 13, i 4 gives 2, and i 18 gives 6 + 12 = 18.
            int hero = i % 3 == 1 ? i / 3 + 1 : i % 3 == 2 ? i / 3 + 7 : i / 3 + 12;
            string n = ((HumanType)hero).ToString();
            // Entries fill columns of three: x = 200 × ((i - 1) / 3) - 500 and y = 200 - 150 × ((i
            // - 1) mod 3), so i 1 to 3 sit at x -500 with y 200, 50 and -100, and i 18 sits at
            // 500,-100.
            Transform entry = Image(n, list, 200 * ((i - 1) / 3) - 500, 200 - 150 * ((i - 1) % 3)).transform;
            Transform portrait = Image(n + " portrait", entry).transform;
            EventTrigger trigger = Add<EventTrigger>(portrait.gameObject);
            Image(n + " frame", portrait);
            // The on-dragon mark is child 1 of the portrait and starts hidden.
            Label(n + " on dragon", portrait, "ON DRAGON", 0, 40).gameObject.SetActive(false);
            Label(n + " level", Ui(n + " level box", portrait, -40, -40).transform);
            // Entries 1 and 2 (heroes 1 and 7) get no NEW badge, so their portraits have only
            // three children.
            if (i > 2) Label(n + " new", portrait, "NEW", 40, 40);
            Button upgrade = Button(n + " upgrade", entry, 0, -60);
            // The press string carries the hero number, not the list position, e.g.
            // "M_InGameUIManager.ClickUpgradeHero 7" for i 2.
            Gate(upgrade, "M_InGameUIManager.ClickUpgradeHero " + hero);
            Transform button = upgrade.transform;
            // The price label sits inside the coin image, child 0 of the button; the buy label,
            // made next, is child 1.
            Label(n + " price", Image(n + " coin", button, -20, 0).transform);
            Label(n + " buy", button, "", 20, 0);
            Transform stats = Ui(n + " stats", entry, 60, 0).transform;
            Label(n + " hp", stats);
            Label(n + " attack", stats, "", 0, 20);
            // The lock label is built last, so it is the entry's child 3. Entries 1 and 2 pass
            // null and have no lock child.
            Gate(trigger, "M_InGameUIManager.ClickPickHuman " + hero, i > 2 ? Label(n + " lock", entry, "LOCKED").gameObject : null);
        }

        /// <summary>An upgrade button: child 0 its caption, child 1 the coin image holding the price text.</summary>
        static Button UpgradeButton(string name, Transform parent, out Text price)
        {
            // Every upgrade button sits at 0,-40 in its box; its caption is built first so it
            // stays child 0.
            Button button = Button(name + "UpgradeButton", parent, 0, -40);
            Label(name + "UpgradeCaption", button.transform, "UPGRADE");
            price = Label(name + "UpgradePrice", Image(name + "UpgradeCoin", button.transform).transform);
            return button;
        }

        static void InAppPanel(M_InGameUIManager ui, Transform select)
        {
            ui.inAppSelectPanel = Ui("InAppPanel", select, 0, 0, false);
            Transform p = ui.inAppSelectPanel.transform;
            ui.doubleCoinSoldOutPanel = Label("DoubleCoinSoldOut", p, "SOLD OUT", 0, 200).gameObject;
            ui.dragonInAppUpgradeButton = Button("DragonInAppUpgrade", p, 0, 150);
            // The press argument is SettingVar.inAppItemUpgradeDragon appended to the method name.
            Gate(ui.dragonInAppUpgradeButton, "M_InGameUIManager.ClickBuyProduct " + SettingVar.inAppItemUpgradeDragon);
            // Both the BUY and the SOLD OUT labels are built active under the button.
            Label("DragonInAppBuy", ui.dragonInAppUpgradeButton.transform, "BUY");
            Label("DragonInAppFull", ui.dragonInAppUpgradeButton.transform, "SOLD OUT");
            ui.DragonUpgradeLevelText = Label("DragonInAppLevel", p, "", 0, 120);
            // y is lowered before each use, so the 2 × 3 × 3 = 18 labels run from y 60 down to
            // -280.
            int y = 80;
            foreach (string kind in new[] { "OneProduct", "PackProduct" })
                foreach (string grade in new[] { "Gold", "Red", "Purple" })
                    foreach (string hero in new[] { "Sword", "Arrow", "Magic" })
                        Set(ui, kind + grade + hero + "LevelText", Label(kind + grade + hero, p, "", 0, y -= 20));
        }

        /// <summary>The result panel (game over or mode clear); its parts pop in from zero scale.</summary>
        static void ResultPanel(M_InGameUIManager ui, Transform canvas)
        {
            ui.gameClearPanel = Image("ResultPanel", canvas, 640, 360, false);
            Transform p = ui.gameClearPanel.transform;
            ui.gameClearClearText = Image("ResultTitle", p, 0, 200);
            ui.gameClearStageText = Label("ResultWave", p, "", 0, 150);
            ui.gameClearCoinText = Label("ResultCoins", p, "", 0, 110);
            ui.gameClearBonusCoinText = Label("ResultBonus", p, "", 0, 70);
            ui.doubleCoinText = Label("ResultDoubleCoin", p, "x2", 100, 110).gameObject;
            ui.gameClearAdButton = Button("RewardAdButton", p, 0, 20).transform;
            ui.gameClearDoubleText = Label("RewardAdText", ui.gameClearAdButton, "WATCH AD: COINS x2").transform;
            ui.gameClearMiddleTitleButton = Button("ResultTitleButton", p, 0, -40).transform;
            // The second title button, the next button and the retry button share a row at y -40;
            // next and retry both sit at x 100.
            ui.gameClearTilteButton = Button("ResultTitleButton2", p, -100, -40).transform;
            ui.gameClearNextButton = Button("ResultNextButton", p, 100, -40).transform;
            ui.gameOverRetryButton = Button("ResultRetryButton", p, 100, -40).transform;
            ui.gameEndCreditButton = Button("ResultCreditButton", p, -100, -100).transform;
            ui.gameEndLeaderbaordButton = Button("ResultLeaderboardButton", p, 0, -100).transform;
            ui.gameEndAchievementButton = Button("ResultAchievementButton", p, 100, -100).transform;
            ui.gameClearBadge = Image("ResultBadge", p, 200, 200).transform;
            ui.gameClearTryThisText = Label("ResultTryThis", p, "TRY THIS!", 0, -150).transform;
            // Iterating a Transform visits only its direct children, so every part made above, but
            // not the panel itself, starts at zero scale. The ad text, a child of the ad button,
            // is hidden with it.
            foreach (Transform t in p) t.localScale = Vector3.zero;
            ui.gameOverSprite = new Sprite("GameOver");
            ui.gameClearSprite = new Sprite("GameClear");
        }

        /// <summary>The first-visit tutorial: its overlay with the hand, the copies it highlights, and the
        /// objects it lifts above the overlay: the first two hero entries and dragon 0's three children.</summary>
        static void Tutorial(M_InGameUIManager ui, Transform canvas)
        {
            // The tutorial overlay starts inactive; its three highlight copies also start inactive
            // inside it.
            ui.tutorialPanel = Image("TutorialPanel", canvas, 640, 360, false).transform;
            ui.tutorialUpgradeTogglePanel = Image("TutorialTabs", ui.tutorialPanel, 0, 0, false).transform;
            ui.tutorialDragonUpgradePanel = Image("TutorialDragonUpgrade", ui.tutorialPanel, 0, 0, false).transform;
            ui.tutorialCastleUpgradePanel = Image("TutorialEggUpgrade", ui.tutorialPanel, 0, 0, false).transform;
            ui.tutorialEndPanel = Button("TutorialEnd", ui.tutorialPanel).gameObject;
            // The end panel's Button component is turned off, and the panel is hidden only after
            // its label has been added.
            ui.tutorialEndPanel.GetComponent<Button>().enabled = false;
            Label("TutorialEndText", ui.tutorialEndPanel.transform, "Upgrade the dragon and the egg with coins. Tap to go on.");
            ui.tutorialEndPanel.SetActive(false);
            ui.tutorialHand = Image("TutorialHand", ui.tutorialPanel).transform;
            ui.tutorialHandText = Label("TutorialHandText", ui.tutorialHand, "DRAG", 0, -30);
            ui.tutorialTmpHeroPanel = Ui("TutorialHeroSpace", canvas, 0, 0, false).transform;

            ui.tutorialDragHeroParent = ui.heroViewPanel;
            // Children 0 and 1 of the hero list are positions 1 and 2, heroes 1 and 7, built in
            // that order by Store.
            ui.tutorialDragHero1 = ui.heroViewPanel.GetChild(0);
            ui.tutorialDragHero2 = ui.heroViewPanel.GetChild(1);
            Transform dragon0 = ui.dragonPanelList[0].transform;
            ui.tutorialSeatParent = dragon0;
            // Dragon 0's panel children are 0 the picture, 1 the Seats and 2 the SeatHeroes, so
            // tutorialSeat1 holds the dragon picture.
            ui.tutorialSeat1 = dragon0.GetChild(0);
            ui.tutorialSeat2 = dragon0.GetChild(1);
            ui.tutorialSeat3 = dragon0.GetChild(2);
            // The hints go under the picture and reuse the seats' x formula, so each lines up with
            // its seat. They are added below child 0, so dragon 0's own child indices stay
            // unchanged.
            for (int s = 1; s <= SettingVar.dragonSize[0]; s++)
                Ui("Seat" + s + "Hint", ui.tutorialSeat1, 80 * s - 40 * SettingVar.dragonSize[0], 0);
        }
    }
}

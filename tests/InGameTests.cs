/*
 * Drives the in-game scene through text commands that press UI handlers, send keys and advance
 * time, then checks what `show` prints, which objects are active and which key=value lines land in
 * the test's own save file. InGame enters from the title, first saving the normal-mode clear when
 * hard mode is wanted. Store also clicks through the four tutorial steps. Seat and Move replay the
 * drag of a hero onto, between or off the dragon's seats. Show cuts one snapshot out of the log,
 * while Saved and Rides read the save file and the dragon's body parts directly.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The in-game scene (jobs 14-18 and 25), entered from the title as the user does.</summary>
    public class InGameTests : GameTest
    {
        Game InGame(bool normal = true)
        {
            // A plain start comes first either way; for hard mode it is replaced by a second start
            // made after the clear is saved, so the title sees hard mode open.
            Game game = Start();
            if (!normal) game = StartWithHardModeOpen();
            // The bool is passed as the argument of the title's start button; the two-second wait
            // lets the in-game scene load before the caller's next command.
            Do(game, "press M_TitleUIManager.ClickStart " + normal, "wait 2");
            return game;
        }

        /// <summary>The store after the first-visit tutorial (whose overlay holds the store until it ends).</summary>
        Game Store()
        {
            Game game = InGame();
            // Four tutorial clicks end the first-visit tutorial, and only then does the store take
            // input, so every store test builds on this.
            Do(game, Enumerable.Repeat("press M_InGameUIManager.ClickTutorial", 4).Append("wait 1").ToArray());
            return game;
        }

        static void Do(Game game, params string[] lines)
        {
            foreach (string line in lines) game.Do(line);
        }

        /// <summary>What `show` prints now.</summary>
        static string Show(Game game)
        {
            // The log length is noted before `show` so that only the lines this call prints are
            // returned; older output, such as an earlier `show`, would otherwise satisfy or break
            // the asserts.
            int from = game.Log.Count;
            game.Do("show");
            return string.Join("\n", game.Log.Skip(from));
        }

        /// <summary>A hero dragged from the list and dropped on a seat.</summary>
        static void Seat(Game game, int hero, int seat) =>
            Do(game, "press M_InGameUIManager.ClickPickHuman " + hero, "press M_InGameUIManager.EnterHumanInDragon " + seat,
                "press M_InGameUIManager.ClickPickHuman 0", "wait 0.5");

        /// <summary>A hero lifted from a seat and released over another seat (or over none: 0).</summary>
        static void Move(Game game, int from, int to)
        {
            // Lifting the hero and leaving its own seat come first, as in a real drag, before any
            // other seat is entered.
            Do(game, "press M_InGameUIManager.ClickHumanInDragon " + from, "press M_InGameUIManager.ExitHumanInDragon " + from);
            // With to = 0 no seat is entered, so the release lands on nothing; the take-off test
            // shows that this clears the seat (nowHeroIndex1=0).
            if (to > 0) game.Do("press M_InGameUIManager.EnterHumanInDragon " + to);
            // The release is reported to the seat the hero came from, whichever seat it ends over.
            Do(game, "press M_InGameUIManager.PointUpDragon " + from, "wait 0.5");
        }

        /// <summary>
        /// Compares whole lines of the prefs file, so Saved("nowCoin=700") fails on any other value
        /// and never matches part of a line.
        /// </summary>
        bool Saved(string line) => File.ReadAllLines(PrefsFile).Contains(line);

        /// <summary>Whether the dragon's body part shows the hero (its child of that HumanType is active).</summary>
        static bool Rides(int part, int hero) => Game.Find<O_DragonTmp>().First().bodyParts[part].GetChild(hero).gameObject.activeSelf;

        [Fact]
        public void Store_ShowsTheEighteenHeroesWithTheirStatsPricesAndLocks()
        {
            Game game = Store();
            string shown = Show(game);
            // Every one of the 18 heroes starts at level 1, so exactly 18 printed lines carry "
            // level: 1".
            Assert.Equal(18, shown.Split('\n').Count(l => l.Contains(" level: 1")));
            Assert.Contains("KNIGHT_0 attack: 5", shown);
            Assert.Contains("KNIGHT_0 hp: 140", shown);
            Assert.Contains("MAGICIAN_5 price: 5700", shown);
            Assert.Contains("MAGICIAN_0 lock: LOCKED", shown);
            // A hero that is not locked prints no lock line at all, so this absence shows HUNTER_0
            // open from the start, unlike the locked magicians.
            Assert.DoesNotContain("HUNTER_0 lock", shown);
            Assert.Contains("Coins: 0", shown);

            // ToggleActive true switches to the dragon panel, which hides the hero list, so no
            // KNIGHT_0 level line is printed.
            game.Do("press M_InGameUIManager.ToggleActive true");
            shown = Show(game);
            Assert.Contains("DragonName: Baby Dragon", shown);
            Assert.DoesNotContain("KNIGHT_0 level", shown);
            game.Do("press M_InGameUIManager.InAppSelectPanelActive");
            Assert.Contains("OneProductGoldSword: LV. 1 -> LV. 6", Show(game));
        }

        [Fact]
        public void Upgrades_PayCoinsRaiseLevelsRebuildTheDragonAndAreSaved()
        {
            Game game = Store();
            Do(game, "press M_InGameUIManager.TmpCoinUp 2000", "press M_InGameUIManager.ClickUpgradeHero 1", "wait 1");
            Assert.Contains("KNIGHT_0 level: 2", Show(game));
            Do(game, "press M_InGameUIManager.ToggleActive true", "press M_InGameUIManager.ClickDragonUpgrade",
                "press M_InGameUIManager.ClickCastleUpgrade", "wait 1");
            string shown = Show(game);
            // The hero, dragon and castle upgrades together cost 1300 of the 2000 coins, leaving
            // 700.
            Assert.Contains("Coins: 700", shown);
            Assert.Contains("DragonSeats: 3", shown);
            Assert.Contains("EggMaxHp: 130", shown);
            // After one dragon upgrade its button shows as disabled and three body parts are
            // active, one more than the two seats the next test sees before any dragon upgrade.
            Assert.Contains("(disabled) DragonUpgradeButton", shown);
            Assert.Equal(3, Game.Find<O_DragonBody>().Count(p => p.gameObject.activeSelf));
            // Each purchase is written to the save file at once; one upgrade each gives
            // dragonLevel=1 and castleLevel=2, so the two counters start at 0 and 1.
            Assert.True(Saved("heroLevel1=2") && Saved("dragonLevel=1") && Saved("castleLevel=2") && Saved("nowCoin=700"));
        }

        [Fact]
        public void UpgradePrice_CompoundsEachLevelAndTooFewCoinsBuyNothing()
        {
            Game game = Store();
            Do(game, "press M_InGameUIManager.TmpCoinUp 300", "press M_InGameUIManager.ClickUpgradeHero 1",
                "press M_InGameUIManager.ClickUpgradeHero 1", "press M_InGameUIManager.ClickUpgradeHero 1", "wait 1");
            string shown = Show(game);
            // Worked through: 300 coins buy two upgrades (level 1 to 3) for 208 in total, leaving
            // 92; the third press faces the next price of 116 and buys nothing.
            Assert.Contains("Coins: 92", shown);
            Assert.Contains("KNIGHT_0 level: 3", shown);
            Assert.Contains("KNIGHT_0 price: 116", shown);
            Assert.Contains("MAGICIAN_2 price: 11664", shown);
            Assert.Contains("(disabled) KNIGHT_0 upgrade", shown);

            // The dragon upgrade takes its price unchecked: its disabled button is the gate.
            Do(game, "press M_InGameUIManager.ToggleActive true", "press M_InGameUIManager.ClickDragonUpgrade", "wait 1");
            shown = Show(game);
            Assert.Contains("(disabled) DragonUpgradeButton", shown);
            Assert.Contains("Coins: 92", shown);
            // DragonSeats stays at 2, the count the dragon has before any upgrade.
            Assert.Contains("DragonSeats: 2", shown);
        }

        [Fact]
        public void SeatHeroes_PutOnAndTakeOffShowOnTheDragonAndAreSaved()
        {
            Game game = InGame();
            Seat(game, 1, 1);
            Seat(game, 7, 2);
            // Rides(seat, hero): hero 1 shows on body part 1 and hero 7 on body part 2, the seat
            // numbers they were dropped on.
            Assert.True(Rides(1, 1) && Rides(2, 7));
            Assert.Contains("KNIGHT_0 on dragon: ON DRAGON", Show(game));
            Assert.True(Saved("nowHeroIndex1=1") && Saved("nowHeroIndex2=7"));

            // Dropping over no seat takes hero 1 off: its figure hides, its store line loses the
            // on-dragon mark and seat 1 is saved as 0, while seat 2 keeps hero 7.
            Move(game, 1, 0);
            Assert.False(Rides(1, 1));
            Assert.DoesNotContain("KNIGHT_0 on dragon", Show(game));
            Assert.True(Saved("nowHeroIndex1=0") && Saved("nowHeroIndex2=7"));

            Assert.Contains("MAGICIAN_0 lock: LOCKED", Show(game));
            // Hero 13 is still locked, so the drop is refused: seat 1 shows nothing and stays
            // saved as 0.
            Seat(game, 13, 1);
            Assert.False(Rides(1, 13));
            Assert.True(Saved("nowHeroIndex1=0"));
        }

        [Fact]
        public void Seats_FollowAMovedHeroAndKeepItWhenTheDragonGrows()
        {
            Game game = InGame();
            Seat(game, 1, 1);
            Seat(game, 7, 2);
            // Moving hero 1 onto seat 2, which holds hero 7, puts hero 1 there and takes HUNTER_0
            // off the dragon entirely, leaving seat 1 empty.
            Move(game, 1, 2);
            Assert.True(Rides(2, 1) && !Rides(1, 1));
            Assert.DoesNotContain("HUNTER_0 on dragon", Show(game));

            // The dragon upgrade adds seat 3, saved as empty, while seat 2 keeps hero 1.
            Do(game, "press M_InGameUIManager.TmpCoinUp 1000", "press M_InGameUIManager.ClickDragonUpgrade", "wait 0.5");
            Assert.True(Rides(2, 1));
            Assert.True(Saved("nowHeroIndex1=0") && Saved("nowHeroIndex2=1") && Saved("nowHeroIndex3=0"));
        }

        [Fact]
        public void Tutorial_RunsFiveStepsOnceAndSavesItsEnd()
        {
            Game game = InGame();
            // The hand first asks for a drag, and only after two heroes are seated does it ask for
            // a click.
            Assert.Contains("TutorialHandText: DRAG", Show(game));
            Seat(game, 1, 1);
            Seat(game, 7, 2);
            Assert.Contains("TutorialHandText: CLICK", Show(game));
            Do(game, "press M_InGameUIManager.ToggleActive true", "wait 2");
            Assert.Contains("TutorialEndText", Show(game));
            // Reaching the end text does not save completion; only the final ClickTutorial writes
            // isCompleteTutorial=true, and after that a restart shows no tutorial text.
            Assert.False(Saved("isCompleteTutorial=true"));
            Do(game, "press M_InGameUIManager.ClickTutorial", "wait 0.5");
            Assert.DoesNotContain("Tutorial", Show(game));
            Assert.True(Saved("isCompleteTutorial=true"));

            Do(game, "press M_InGameUIManager.ClickRestart", "wait 2");
            Assert.DoesNotContain("Tutorial", Show(game));
        }

        [Fact]
        public void ClickStart_AsksForAHeroThenStartsTheRunWithTheEggHpOfItsLevel()
        {
            Game game = InGame();
            game.Do("press M_InGameUIManager.ClickStart");
            // Pressing start with no hero seated raises the no-one prompt instead of a run;
            // ClickNoOneControl false closes it.
            Assert.Contains("NoOneText", Show(game));
            Do(game, "press M_InGameUIManager.ClickNoOneControl false", "wait 0.5");
            Assert.DoesNotContain("NoOneText", Show(game));

            Seat(game, 1, 1);
            // The 200 coins pay for one castle upgrade, after which the egg starts the run at 130
            // / 130, the EggMaxHp the store showed after one upgrade.
            Do(game, "press M_InGameUIManager.TmpCoinUp 200", "press M_InGameUIManager.ToggleActive true", "press M_InGameUIManager.ClickCastleUpgrade",
                "press M_InGameUIManager.ClickStart", "wait 3.5", "press M_InGameUIManager.ActiveControlInGameTutorialPanel false", "wait 4");
            string shown = Show(game);
            Assert.Contains("Wave: WAVE 1", shown);
            Assert.Contains("EggHp: HP: 130 / 130", shown);
            Assert.DoesNotContain("KNIGHT_0 level", shown);
            Assert.InRange(Game.Find<O_DragonTmp>().First().bodyParts[0].position.y, -8, 8);
            Assert.NotEmpty(Game.Find<O_GameFlow>().First().enemyList);
        }

        [Fact]
        public void HardMode_StartsAtStage21()
        {
            Game game = InGame(normal: false);
            Seat(game, 1, 1);
            Do(game, "press M_InGameUIManager.ClickStart", "wait 3");
            string shown = Show(game);
            // Hard mode begins at wave 21 with 50 kills needed, and it saves 21 as the best wave
            // at once.
            Assert.Contains("Wave: WAVE 21", shown);
            Assert.Contains("Kills: 0 / 50", shown);
            Assert.True(Saved("bestWave=21"));
        }

        [Fact]
        public void PauseCreditRestartAndTitle()
        {
            Game game = InGame();
            game.Do("press M_InGameUIManager.ClickPauseControl");
            Assert.Contains("PauseText: PAUSE", Show(game));
            // Pause sets timeScale to 0; two escape presses while paused leave no exit prompt
            // showing and time still stopped, and pressing pause again resumes at 1.
            Assert.Equal(0, Time.timeScale);
            Do(game, "key escape", "key escape", "wait 0.5");
            Assert.DoesNotContain("GameExitText", Show(game));
            Assert.Equal(0, Time.timeScale);
            Do(game, "press M_InGameUIManager.ClickPauseControl", "wait 0.5");
            Assert.DoesNotContain("PauseText", Show(game));
            Assert.Equal(1, Time.timeScale);

            game.Do("press M_InGameUIManager.ActiveCredit true");
            Assert.Contains("CreditText", Show(game));
            game.Do("press M_InGameUIManager.ActiveCredit false");
            Assert.DoesNotContain("CreditText", Show(game));

            Do(game, "press M_InGameUIManager.TmpCoinUp 10", "press M_InGameUIManager.ClickRestart", "wait 2");
            // The newline and two-space indent in the expected text need Coins to print on the
            // line right after the scene line; the 10 test coins survive the restart.
            Assert.Contains("scene: InGame\n  Coins: 10", Show(game));
            Do(game, "press M_InGameUIManager.ClickTitle", "wait 2");
            Assert.Contains("scene: Title", Show(game));
        }

        [Fact]
        public void ExitPromptAndSoundToggles()
        {
            Game game = InGame();
            game.Do("key escape");
            Assert.Contains("GameExitText: Quit the game?", Show(game));
            Do(game, "key escape", "wait 0.5");
            Assert.DoesNotContain("GameExitText", Show(game));

            Do(game, "press M_InGameUIManager.ClickSoundControl true", "press M_InGameUIManager.ClickSoundControl false");
            // The two sound presses, one with true and one with false, together mute both the
            // music and the click effect, and both mutes are saved.
            Assert.True(M_SoundManager.Instance.BGM_in_game.mute && M_SoundManager.Instance.click_general.mute);
            Assert.True(Saved("isBGMMute=true") && Saved("isEffectMute=true"));
            game.Do("press M_InGameUIManager.ClickExit false");
            Assert.True(game.Quit);
        }
    }
}

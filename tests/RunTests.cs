/*
 * Plays whole runs in the in-game scene and checks combat, waves, items, bosses and rewards mostly
 * by polling game objects rather than the printed log. Run writes any saved values through the
 * event manager, opens hard mode if asked, enters the scene, seats the given heroes in order, then
 * starts and closes the first-run help. Each test then advances time with Until, which steps
 * 0.017-second frames until a condition holds. OneOfEachKind places one enemy of each of the seven
 * kinds straight from the pools. Spawned, SeatedHero, The and Text find the objects and labels the
 * asserts read.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZennoVia.EnumList;

namespace Tests
{
    /// <summary>Jobs 19-24: a run, from the title's start button, with heroes seated in the store.</summary>
    public class RunTests : GameTest
    {
        /// <summary>Title → in-game scene, seats the heroes on seats 1.. (pick, enter the seat, release), presses
        /// start and closes the first-run help. Saved values given as (event, value) are written first.</summary>
        Game Run(bool normal, int[] heroes, params (EVENT_TYPE type, object value)[] saved)
        {
            Game game = Start();
            // Saved values are posted after the first start but before the in-game scene is
            // entered, so the run loads with them.
            foreach (var s in saved) M_EventManager.Instance.PostNotification(s.type, null, s.value);
            if (!normal) game = StartWithHardModeOpen();
            // The mode is sent lowercased, as "true" or "false", as the argument of the title's
            // start button.
            game.Do("press M_TitleUIManager.ClickStart " + normal.ToString().ToLowerInvariant());
            game.Do("wait 3");
            // Hero i goes to seat i + 1, so the array order is the seat order; picking index 0
            // ends each drag.
            for (int i = 0; i < heroes.Length; i++)
            {
                game.Do("press M_InGameUIManager.ClickPickHuman " + heroes[i]);
                game.Do("press M_InGameUIManager.EnterHumanInDragon " + (i + 1));
                game.Do("press M_InGameUIManager.ClickPickHuman 0");
            }
            game.Do("press M_InGameUIManager.ClickStart");
            game.Do("wait 3");
            game.Do("press M_InGameUIManager.ActiveControlInGameTutorialPanel false");
            game.Do("wait 3");
            return game;
        }

        /// <summary>
        /// Builds a saved hero level for Run: the hero index and level travel together as one
        /// KeyValue payload of UPDATE_DB_HERO_LEVEL.
        /// </summary>
        static (EVENT_TYPE, object) Level(int hero, int level) => (EVENT_TYPE.UPDATE_DB_HERO_LEVEL, new KeyValue(hero, level));

        /// <summary>
        /// Takes the last Text with that name that is active and enabled, so hidden labels of the
        /// same name are ignored; Last throws when none matches, which fails the test.
        /// </summary>
        static string Text(string name) => Game.Find<Text>().Last(t => t.name == name && t.isActiveAndEnabled).text;

        static bool Until(Game game, Func<bool> done, float seconds)
        {
            // At 60 checks per requested second, Until(game, f, 5) waits at most 300 frames of
            // 0.017 s (about 5.1 s of game time) and stops as soon as done holds; the final call
            // reports the condition, not whether time ran out.
            for (int frame = 0; frame < seconds * 60 && !done(); frame++) game.Do("wait 0.017");
            return done();
        }

        static T The<T>() => Game.Find<T>().First();

        /// <summary>
        /// A hero counts as seated when it is active and its parent carries an O_DragonBody.
        /// </summary>
        static O_Human SeatedHero() => Game.Find<O_Human>().First(h => h.isActiveAndEnabled && h.transform.parent.GetComponent<O_DragonBody>() != null);

        /// <summary>
        /// Only enemies whose maxHp is above zero are counted, so objects still at maxHp 0 are left
        /// out.
        /// </summary>
        static IEnemy[] Spawned() => Game.Find<IEnemy>().Where(e => e.maxHp > 0).ToArray();

        [Fact]
        public void SteeringTurnsTheHeadReleaseBoostsAndTheEdgeTurnsItBack()
        {
            Game game = Run(true, new[] { 1 });
            O_DragonTmp dragon = The<O_DragonTmp>();
            Transform head = dragon.bodyParts[0];

            // A touch at (640, 360) and a drag 260 pixels to the right steer the dragon; one
            // second later the head's up vector points almost fully right.
            game.Do("touch 640 360");
            game.Do("drag 900 360");
            game.Do("wait 1");
            Assert.True(head.up.x > 0.9f);

            game.Do("wait 5");
            // After five more seconds, the head is still inside the camera's view horizontally (0
            // to 1.01), and the next body part trails within 2 units of it.
            float x = Camera.main.WorldToViewportPoint(head.position).x;
            Assert.InRange(x, 0f, 1.01f);
            Assert.True(Vector3.Distance(dragon.bodyParts[1].position, head.position) < 2);

            game.Do("release");
            // Releasing the touch shows the boost image, which is gone a second later.
            Assert.True(dragon.boostEffectImage.activeSelf);
            game.Do("wait 1");
            Assert.False(dragon.boostEffectImage.activeSelf);
        }

        [Fact]
        public void EachHeroAttacksByItsTypeOnItsCoolTimeAndKillsEnemiesForCoinsAndWaveProgress()
        {
            Game game = Run(true, new[] { 1, 8, 13, 14, 15, 16, 17 }, (EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL, 6), (EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, 1000), (EVENT_TYPE.UPDATE_DB_BEST_WAVE, 17));
            // The seated MAGICIAN_2 takes its cool time from SettingVar unchanged.
            Assert.Equal(SettingVar.coolTimeMagician2, Game.Find<O_Human>().Single(h => h.isActiveAndEnabled && h.type == HumanType.MAGICIAN_2).coolTime);

            // Each wait looks for a different attack's object in turn: hero arrows, then coins
            // together with kill progress leaving "0 / 10", fire, magic balls, mines, a shocked
            // enemy, a meteor explosion and a black hole, which gets up to 30 seconds.
            Assert.True(Until(game, () => Game.Find<O_HeroArrow>().Any(a => a.isActiveAndEnabled), 5));
            Assert.True(Until(game, () => M_DataManager.Instance.dbUser.nowCoin > 0 && The<M_InGameUIManager>().waveDotRemainText.text != "0 / 10", 10));
            Assert.True(Until(game, () => Game.Find<O_Fire>().Any(a => a.isActiveAndEnabled), 5));
            Assert.True(Until(game, () => Game.Find<O_MagicBall>().Any(a => a.isActiveAndEnabled), 5));
            Assert.True(Until(game, () => Game.Find<O_HeroMine>().Any(a => a.isActiveAndEnabled), 5));
            Assert.True(Until(game, () => Spawned().Any(e => e.thunder.activeSelf), 5));
            Assert.True(Until(game, () => Game.Find<O_ExplosionHeroMeteo>().Any(a => a.isActiveAndEnabled), 10));
            Assert.True(Until(game, () => Game.Find<O_BlackHole>().Any(a => a.isActiveAndEnabled), 30));
        }

        [Fact]
        public void EnemiesShootAndBombTheEggUntilGameOverAndTheRewardVideoPaysTheRunAgain()
        {
            Game game = Run(true, new[] { 1 });
            int overs = 0;
            // Counts GAME_OVER posts; with one level-1 hero, the test waits up to 120 seconds for
            // the interstitial print and then expects exactly one post.
            M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, (t, s, p) => overs++);
            Assert.True(Until(game, () => Printed(game, "IronSource: show interstitial"), 120));
            // A bomb landing on the broken egg ends nothing again.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.HIT_EGG, null, 10);
            game.Do("wait 1");
            Assert.Equal(1, overs);
            Assert.Equal("STAGE 1", Text("ResultWave"));
            Assert.StartsWith("HP: 0 /", Text("EggHp"));
            // The coin label is read after the run ends, and watching the reward video must make
            // it exactly double.
            int coins = int.Parse(Text("Coins"));

            game.Do("press M_InGameUIManager.ClickRewardAd");
            game.Do("wait 2");
            Assert.True(Printed(game, "RewardedVideoAdOpenedEvent"));
            Assert.Equal(2 * coins, int.Parse(Text("Coins")));
        }

        [Fact]
        public void EnemyShotsCarryTheirPowerToTheHeroAndTheEgg()
        {
            Game game = Run(false, new[] { 1 }, (EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, 1000), Level(1, 2000));
            O_Human hero = SeatedHero();
            O_Castle egg = The<O_Castle>();
            // The same check runs twice, first against the egg's gauge and then against the hero's
            // hp, with the arrow placed on the hero's first child.
            foreach ((Transform target, Func<float> hp) in new (Transform, Func<float>)[] { (egg.transform, () => egg.hpGaugeValue), (hero.transform.GetChild(0), () => hero.hp) })
            {
                O_Arrow arrow = null;
                // Waits up to 60 seconds for an active enemy arrow and keeps it; its power must
                // equal the power of some spawned enemy.
                Assert.True(Until(game, () => (arrow = Game.Find<O_Arrow>().FirstOrDefault(a => a.isActiveAndEnabled)) != null, 60));
                Assert.Contains(arrow.power, Spawned().Select(e => e.power));
                float before = hp();
                // A frame with time stopped: the arrow is put on its target, nothing else moves or shoots.
                Time.timeScale = 0;
                arrow.transform.position = target.position;
                game.Do("wait 0.017");
                Time.timeScale = 1;
                Assert.False(arrow.gameObject.activeSelf);
                // After that one frame the arrow is gone and the target has lost exactly its
                // power.
                Assert.Equal(before - arrow.power, hp());
            }
        }

        [Fact]
        public void AHeroKilledComesBackOnAHorseAfterTheRespawnTimeAndTheHeadPicksItUp()
        {
            Game game = Run(true, new[] { 7 });
            O_Human hero = SeatedHero();
            // Damage equal to maxHp kills hero 7: it hides, a death object appears, and a single
            // respawn icon carries hero index 7.
            hero.Damage(hero.maxHp);
            game.Do("wait 0.1");
            Assert.False(hero.gameObject.activeSelf);
            Assert.Contains(Game.Find<O_HeroDieObject>(), d => d.isActiveAndEnabled);
            Assert.True(Game.Find<O_RespawnIcon>().Single(i => i.isActiveAndEnabled).heroIndex == 7);

            // Half a second before heroRespawnTime there is no horse; one second later there is
            // exactly one, carrying HUNTER_0, hero 7's type.
            game.Do("wait " + (SettingVar.heroRespawnTime - 0.5f));
            Assert.DoesNotContain(Game.Find<O_Horse>(), h => h.isActiveAndEnabled);
            game.Do("wait 1");
            O_Horse horse = Game.Find<O_Horse>().Single(h => h.isActiveAndEnabled);
            Assert.Equal(HumanType.HUNTER_0, horse.type);

            // Once the horse's hero is at full hp, it takes 30 damage and the head is put on the
            // horse to pick it up; the returned hero's hp lies between 1 and maxHp - 30, so the
            // damage carries over.
            Assert.True(Until(game, () => horse.nowHero.hp > 0 && horse.nowHero.hp == horse.nowHero.maxHp, 5));
            horse.nowHero.Damage(30);
            The<O_DragonTmp>().bodyParts[0].position = horse.transform.position;
            game.Do("wait 0.1");
            Assert.True(hero.gameObject.activeSelf);
            Assert.InRange(hero.hp, 1, horse.nowHero.maxHp - 30);
        }

        /// <summary>An enemy of each kind from its pool, high over the egg, as the wave spawner sets it up.</summary>
        static IEnemy[] OneOfEachKind(int hp)
        {
            O_GameFlow flow = The<O_GameFlow>();
            var pools = new[] { flow.enemyPool0, flow.enemyPool1, flow.enemyPool2, flow.enemyPool3, flow.enemyPool4, flow.enemyPool5, flow.enemyPool6 };
            // Each pool's index becomes the EnemyType, so kind 3 comes from enemyPool3; only hp
            // changes between calls, and every other SetInfo argument is fixed.
            return pools.Select((pool, kind) =>
            {
                pool.TryGetNextObject(new Vector3(0, 4, 0), Quaternion.identity, out GameObject go);
                flow.enemyHpBarPool.TryGetNextObject(Vector3.zero, Quaternion.identity, out GameObject bar);
                // The IEnemy sits either on the pooled object or on its first child, depending on
                // the kind.
                IEnemy enemy = go.GetComponent<IEnemy>() ?? go.transform.GetChild(0).GetComponent<IEnemy>();
                enemy.SetInfo((EnemyType)kind, go.transform.position, new Vector3(0, 3, 0), flow.castleTrans.position, 0.1f, 100, hp, 1, bar, false);
                return enemy;
            }).ToArray();
        }

        [Fact]
        public void AFrozenOrShockedEnemyHitAgainThawsWhenItsStunEnds()
        {
            Game game = Run(true, new[] { 1 });
            // 100000 hp keeps all seven alive through the hits; half a second after iceStunTime,
            // none may still show ice.
            IEnemy[] enemies = OneOfEachKind(100000);
            foreach (IEnemy e in enemies) { e.HitEnemy(HumanType.HUNTER_2); e.HitEnemy(HumanType.KNIGHT_0); }
            game.Do("wait " + (SettingVar.iceStunTime + 0.5f));
            Assert.All(enemies, e => Assert.False(e.ice.activeSelf, e.enemyType + " stays frozen"));

            // The same check for the shock: after a MAGICIAN_3 hit and the fire item, the thunder
            // effect must be off half a second after thunderStunTime.
            foreach (IEnemy e in enemies) { e.HitEnemy(HumanType.MAGICIAN_3); e.HitEnemyItem(ItemType.ITEM_2_FIRE); }
            game.Do("wait " + (SettingVar.thunderStunTime + 0.5f));
            Assert.All(enemies, e => Assert.False(e.thunder.activeSelf, e.enemyType + " stays shocked"));
        }

        [Fact]
        public void AnEnemyKilledDuringTheClearShakeDiesOnceAndIsNotKilledWhenReused()
        {
            Game game = Run(true, new[] { 1 });
            // A kind-3 enemy with 1 hp is spawned, CLEAR_BOSS_AND_START is posted, and the enemy
            // is killed 0.2 seconds into the clear; a second later its parent is inactive.
            IEnemy enemy = OneOfEachKind(1)[3];
            game.Do("wait 0.1");
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS_AND_START, null, 1);
            game.Do("wait 0.2");
            enemy.HitEnemy(HumanType.KNIGHT_0);
            game.Do("wait 1");
            Assert.False(enemy.trans.parent.gameObject.activeSelf);

            // The pool hands back the same instance for the next kind-3 spawn; with 100 hp it is
            // still active a second later, so the earlier death is not repeated on it.
            IEnemy reused = OneOfEachKind(100)[3];
            Assert.Same(enemy, reused);
            game.Do("wait 1");
            Assert.True(reused.trans.parent.gameObject.activeSelf);
        }

        [Fact]
        public void EachItemTakesEffectWhenTheHeadTouchesIt()
        {
            Game game = Run(true, new[] { 7 });
            O_GameFlow flow = The<O_GameFlow>();
            O_DragonTmp dragon = The<O_DragonTmp>();
            O_Castle castle = The<O_Castle>();
            // Castle hp is lowered to 50 so the egg-heal item shows as a rise above 50, and the
            // coin total is noted for the coin item.
            castle.hpGaugeValue = 50;
            int coins = M_DataManager.Instance.dbUser.nowCoin;

            foreach (ItemType item in new[] { ItemType.ITEM_0_SHIELD, ItemType.ITEM_1_LASER, ItemType.ITEM_2_FIRE, ItemType.ITEM_3_ALL, ItemType.ITEM_6_EGG_HEAL, ItemType.ITEM_7_COIN })
            {
                // Each item is taken from the pool at its ItemType index and left for 0.3 seconds,
                // then touched by putting the head on the item's second child.
                flow.itemPool[(int)item].TryGetNextObject(new Vector3(0, 2, 0), Quaternion.identity, out GameObject got);
                game.Do("wait 0.3");
                dragon.bodyParts[0].position = got.transform.GetChild(1).position;
                game.Do("wait 0.1");
            }

            Assert.True(flow.shieldObject.gameObject.activeSelf);
            Assert.Contains(Game.Find<O_ItemFire>(), f => f.isActiveAndEnabled);
            // The laser and the item meteor are polled for up to 3 seconds; the coin item must add
            // at least gainItemCoinMultipleValue.
            Assert.True(Until(game, () => dragon.laserObject.GetComponent<BoxCollider2D>().enabled, 3));
            Assert.True(Until(game, () => Game.Find<O_ExplosionItemMeteo>().Any(e => e.isActiveAndEnabled), 3));
            Assert.True(castle.hpGaugeValue > 50);
            Assert.True(Until(game, () => M_DataManager.Instance.dbUser.nowCoin >= coins + SettingVar.gainItemCoinMultipleValue, 1));
        }

        [Fact]
        public void AWavesKillsBringItsBossWhoseDeathStartsTheNextWave()
        {
            Game game = Run(true, new[] { 7 }, Level(7, 200));
            // Hero 7 at level 200 clears wave 1's kills, which brings a single
            // ENEMY_01_MIDDLE_LONG boss marked on the wave bar; wave 2 then starts with best wave
            // 2 and the kill count reset to 0 / 10.
            Assert.True(Until(game, () => Spawned().Any(e => e.isBoss), 60));
            Assert.Equal(EnemyType.ENEMY_01_MIDDLE_LONG, Spawned().Single(e => e.isBoss).enemyType);
            Assert.Equal("BOSS", Text("WaveBarBoss"));

            Assert.True(Until(game, () => Text("Wave") == "WAVE 2", 60));
            Assert.Equal(2, M_DataManager.Instance.dbUser.bestWave);
            Assert.Equal("0 / 10", Text("Kills"));
        }

        [Fact]
        public void AHardModeBossDeathMovesTheWaveBarOneNotch()
        {
            Game game = Run(false, new[] { 1 }, (EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, 1000), Level(1, 2000));
            M_InGameUIManager ui = The<M_InGameUIManager>();
            // Wave 21 is the first stage of hard mode, so the bar fills 1 / waveCount; after
            // CLEAR_BOSS it shows WAVE 22 and 2 / waveCount, compared to four decimal places.
            Assert.Equal(1f / SettingVar.waveCount, ui.waveBarFront.fillAmount, 4);
            // What the boss's death posts.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, null, null);
            Assert.True(Until(game, () => Text("Wave") == "WAVE 22", 3));
            game.Do("wait 0.5");
            Assert.Equal(2f / SettingVar.waveCount, ui.waveBarFront.fillAmount, 4);
        }

        [Fact]
        public void ABossFireHurtsOncePerCoolTimeAndItsLaserEndsWithItsDeath()
        {
            Game game = Run(true, new[] { 1 }, Level(1, 2000), (EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, 1000));
            O_Human hero = SeatedHero();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.APPEAR_BOSS, null, EnemyType.BOSS_00);
            // The boss is the first child of bossObject[0], and int.MaxValue hp keeps it alive
            // through the fire part.
            O_BossDragon boss = The<O_GameFlow>().bossObject[0].transform.GetChild(0).GetComponent<O_BossDragon>();
            boss.hp = int.MaxValue;
            // A fire pattern whose first zone, once its warning is over, covers the whole field and the hero.
            GameObject fire = boss.patternPool[0];
            fire.SetActive(true);
            game.Do("wait 0.1");
            Game.Find<O_BossFire>().First(f => f.transform.parent.parent == fire.transform).GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
            // Worked number: a hero with maxHp 150 and bossFireDamage 0.1 expects (int)15; hp must
            // drop by at least that within 4 seconds, then by less than one more hit in the next
            // half second.
            int before = hero.hp, fireDamage = (int)(hero.maxHp * SettingVar.bossFireDamage);
            Assert.True(Until(game, () => hero.hp <= before - fireDamage, 4));
            int hurt = hero.hp;
            game.Do("wait 0.5");
            Assert.True(hurt - hero.hp < fireDamage);
            fire.SetActive(false);

            Collider2D laser = boss.laserObject.GetComponent<Collider2D>();
            // The laser is polled for up to 400 seconds; then hp 1 and one KNIGHT_0 hit kill the
            // boss, after which both its laser collider and its sphere are off.
            Assert.True(Until(game, () => laser.enabled, 400));
            boss.hp = 1;
            boss.HitEnemy(HumanType.KNIGHT_0);
            game.Do("wait 0.1");
            Assert.False(laser.enabled || boss.laserSphere.gameObject.activeSelf);
        }

        [Fact]
        public void Stage20sBossClearsNormalModeAndUnlocksHardMode()
        {
            int[] heroes = { 1, 7, 13, 2, 8, 3, 9, 4 };
            // Eight heroes at level 2000, dragon level 6, castle level 10000 and best wave 40 are
            // saved before the run; reaching wave 20 gets up to 600 seconds, and the clear gets
            // 300 more.
            var saved = heroes.Select(h => Level(h, 2000)).Append((EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL, 6))
                .Append((EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, 10000)).Append((EVENT_TYPE.UPDATE_DB_BEST_WAVE, 40)).ToArray();
            Game game = Run(true, heroes, saved);
            Assert.True(Until(game, () => Text("Wave") == "WAVE 20", 600));
            Assert.True(Until(game, () => M_DataManager.Instance.dbUser.isNormalClear, 300));
            Assert.Contains(Game.Find<O_BossDragon>(), b => b.enemyType == EnemyType.BOSS_01);
            // The boss stage shows as a BOSS_01 being present and the background sprite named
            // BACK_GROUND_BOSS; the achievement print comes with the clear.
            Assert.Equal("BACK_GROUND_BOSS", The<O_BackGround>().GetComponent<SpriteRenderer>().sprite.name);
            Assert.True(Printed(game, "achievement_clear_normal_mode"));

            game.Do("wait 3");
            game.Do("press M_InGameUIManager.ClickTitle");
            game.Do("wait 2");
            // Back on the title, hard mode's lock image is hidden.
            Assert.False(The<M_TitleUIManager>().lockImage.activeSelf);
        }

        [Fact]
        public void EnemyHpAndAttackGrowWithTheStageAndDoubleInHardMode()
        {
            Run(true, new[] { 1 }).Do("wait 10");
            // In normal wave 1, every spawned enemy is ENEMY_00_MIDDLE_SHORT with 20 hp and 10
            // attack.
            Assert.All(Spawned(), e => Assert.Equal((EnemyType.ENEMY_00_MIDDLE_SHORT, 20, 10), (e.enemyType, e.maxHp, e.power)));

            // A second Run starts again from the title in hard mode; every enemy found after it
            // must match the row of stage21 at its EnemyType index, as (maxHp, power).
            Run(false, new[] { 1 }).Do("wait 15");
            Assert.NotEmpty(Spawned());
            // ENEMY_4 keeps half the attack it is given.
            var stage21 = new[] { (4640, 176), (5564, 88), (6488, 120), (4640, 176), (4640, 44), (6488, 104), (5564, 88) };
            Assert.All(Spawned(), e => Assert.Equal(stage21[(int)e.enemyType], (e.maxHp, e.power)));
        }

        [Fact]
        public void AKillPaysTheEnemysBasePlusFivePerStage()
        {
            Game game = Run(true, new[] { 1 });
            Assert.True(Until(game, () => M_DataManager.Instance.dbUser.nowCoin > 0, 30));
            // At stage 1 each dropped coin holds gainEnemyCoin[0] + 5, and because only such kills
            // have paid, the coin total is a whole multiple of that.
            Assert.All(Game.Find<O_Coin>().Where(c => c.coinAmount > 0), c => Assert.Equal(SettingVar.gainEnemyCoin[0] + 5, c.coinAmount));
            Assert.Equal(0, M_DataManager.Instance.dbUser.nowCoin % (SettingVar.gainEnemyCoin[0] + 5));
        }

        [Fact]
        public void AHitTakesTheHerosStartDamagePlusItsRisePerLevel()
        {
            Game game = Run(true, new[] { 13 }, Level(13, 4));
            IEnemy enemy = null;
            Assert.True(Until(game, () => (enemy = Spawned().FirstOrDefault(e => e.hp < e.maxHp)) != null, 20));
            // Hero 13 at level 4: the first enemy hit lost 15 + 3 × 3 = 24 hp, which is 3 per
            // level above 1 on top of 15.
            Assert.Equal(enemy.maxHp - (15 + 3 * 3), enemy.hp);
        }
    }
}

using DG.Tweening;
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Scene 2: the in-game scene. The world is seen by an orthographic camera of size 8 (16 units
        /// high, 28.4 wide) that waits below, at y -4, while the store is open and rises to y 0 for the run
        /// (O_Camera). The egg (castle) lies across the bottom; enemies come in above the top and walk down
        /// to it; the dragon waits below the view and flies in to gameStartDragonTrans. Scripts that answer
        /// each other's events start in the order they are built here (the editor's script order): the
        /// play field before M_InGameUIManager, which posts CHANGE_DRAGON and CHANGE_HUMAN in its Start.</summary>
        static void InGame()
        {
            Camera camera = Add<Camera>(Obj("Main Camera", null, 0, -4, "MainCamera"));
            camera.orthographicSize = 8;
            camera.transform.position = new Vector3(0, -4, -5);
            Add<O_Camera>(camera.gameObject);

            Transform canvas = Ui("Canvas", null).transform;
            GameObject castle = Castle(canvas);
            Transform floor = Obj("Floor", null, 0, -8).transform;
            Transform hpBars = Ui("HpBars", canvas).transform;
            EZObjectPool heroHpBars = Pool("HeroHpBars", hpBars, () => HpBar("HeroHpBar"), 20);

            Dragon(floor, heroHpBars, Ui("DragonTopLimit", canvas, 640, 630).transform);
            O_GameFlow flow = GameFlow(camera, castle.transform, floor, canvas, hpBars, heroHpBars);

            O_HeroDiePool diePool = Add<O_HeroDiePool>(Obj("HeroDeaths"));
            diePool.heroSprite = Sprites("Hero", 1, SettingVar.humanCount);
            diePool.heroDiePool = Pool("HeroDieObjects", diePool.transform, HeroDieObject, 5);

            InGameUi(canvas);
            RunParts(flow.transform);
        }

        /// <summary>A world object with a blank sprite of the given size in world units.</summary>
        static GameObject Art(string name, Transform parent = null, float x = 0, float y = 0, bool active = true, float width = 1, float height = 1)
        {
            GameObject go = Obj(name, parent, x, y, null, active);
            Add<SpriteRenderer>(go).sprite = new Sprite(name) { size = new Vector2(width, height) };
            return go;
        }

        /// <summary>Blank sprites named name+first .. name+last.</summary>
        static Sprite[] Sprites(string name, int first, int last)
        {
            var list = new Sprite[last - first + 1];
            for (int i = 0; i < list.Length; i++) list[i] = new Sprite(name + (first + i));
            return list;
        }

        /// <summary>The egg: its sprite child (scaled by O_Castle to the screen width) with the collider that
        /// enemies bomb (tag Egg), the heal effects, the warning cover and the HP gauge on the canvas.</summary>
        static GameObject Castle(Transform canvas)
        {
            GameObject castle = Obj("Castle", null, 0, -7, "Egg");
            Art("CastleImage", castle.transform, 0, 0, true, 10, 1.2f);
            Add<BoxCollider2D>(castle);
            O_Castle c = Add<O_Castle>(castle);
            c.warnCover = Art("WarnCover", castle.transform, 0, 0, false);
            c.healItemPool = Pool("HealEffects", castle.transform, () => { GameObject h = Art("HealIcon"); Add<O_HealIcon>(h); return h; }, 3);
            c.healItemPool.transform.localPosition = new Vector3(0, 2, 0);
            c.back = Art("Background", null, 0, 0, true, 10, 6).GetComponent<SpriteRenderer>();

            Image gauge = Image("EggHpGauge", canvas, 640, 40);
            c.hpGaugeBackObject = gauge.gameObject;
            c.hpGaugeFrontObject = Image("EggHpFront", gauge.transform).gameObject;
            Image("EggHpShow", c.hpGaugeFrontObject.transform);
            c.castleHpText = Label("EggHp", gauge.transform, "", 0, 20);
            c.castleText = Label("EggLabel", gauge.transform, "EGG", -200, 20);
            c.hpSpriteShow = new Sprite("HpShow");
            c.hpSpriteFront = new Sprite("HpFront");
            c.hpSpriteWarnShow = new Sprite("HpWarnShow");
            c.hpSpriteWarnFront = new Sprite("HpWarnFront");
            return castle;
        }

        /// <summary>The dragon: head (child 0 its follow pivot, tag DragonHead), tail, wings, laser item and the
        /// pool of body parts on the dragon itself, so that each part's parent is the dragon.</summary>
        static void Dragon(Transform floor, EZObjectPool heroHpBars, Transform topLimit)
        {
            GameObject go = Obj("Dragon");
            O_DragonTmp dragon = Add<O_DragonTmp>(go);
            dragon.dragonPartPool = Pool(go, DragonPart, 10);
            dragon.heroHpBarPool = heroHpBars;
            dragon.floor = floor;
            dragon.noHasNoAdsDragonPivot = topLimit;

            GameObject head = Art("DragonHead", go.transform, 0, -12, true, 1.2f, 1.2f);
            head.tag = "DragonHead";
            Add<CircleCollider2D>(head).radius = 0.6f;
            Add<O_DragonHead>(head);
            Obj("HeadPivot", head.transform, 0, -0.7f);
            dragon.bodyParts.Add(head.transform);

            dragon.laserObject = Obj("Laser", head.transform);
            Add<LineRenderer>(dragon.laserObject);
            Add<BoxCollider2D>(dragon.laserObject).size = new Vector2(1, 1);
            Add<O_Laser>(dragon.laserObject);
            GameObject sphere = Art("LaserSphere", head.transform, 0, 0.5f);
            dragon.laserSphere = sphere.transform;
            dragon.laserAnimator = Add<Animator>(sphere);
            dragon.boostEffectImage = Art("BoostEffect", head.transform, 0, -0.8f);
            dragon.speedBuffImage = Art("SpeedBuff", head.transform, 0, 0, false);

            GameObject tail = Art("DragonTail", go.transform, 0, -12);
            Obj("TailPivot", tail.transform, 0, -0.5f);
            dragon.dragonTail = tail.transform;
            dragon.leftWing = Art("LeftWing", go.transform).transform;
            dragon.rightWing = Art("RightWing", go.transform).transform;
            dragon.gameStartDragonTrans = Obj("DragonStartPos", null, 0, -3).transform;

            Sprite[][] sprites = new Sprite[SettingVar.dragonCount][];
            for (int d = 0; d < sprites.Length; d++)
            {
                sprites[d] = new Sprite[SettingVar.dragonSize[d] + 2];
                for (int i = 0; i < sprites[d].Length; i++) sprites[d][i] = new Sprite("Dragon" + d + "Part" + i);
                Set(dragon, "partsSprite" + d, sprites[d]);
            }
            dragon.wingSprite = Sprites("Wing", 0, SettingVar.dragonCount - 1);
            dragon.firstSpeed = dragon.speedSky = 4;
            dragon.speedUnderground = 2;
            dragon.boostSpeed = 8;
            dragon.dirSpeedSky = 5;
            dragon.dirSpeedUnderground = 3;
            dragon.firstFollowSpeed = 10;
            dragon.boostFollowSpeed = 20;
            dragon.firstPivotLocalY = -0.7f;
            dragon.preTailPivotLocalY = -0.5f;
            dragon.undergroundBodyGap = 0.35f;
            dragon.wingLocalX = 0.6f;
        }

        /// <summary>A body part: child 0 its follow pivot (holding the power-up image), children 1..18 the
        /// heroes it can carry, one per HumanType, inactive until seated.</summary>
        static GameObject DragonPart()
        {
            GameObject part = Art("DragonPart", null, 0, 0, true, 1, 1);
            Add<O_DragonBody>(part);
            GameObject pivot = Obj("PartPivot", part.transform, 0, -0.7f);
            Art("PowerBuff", pivot.transform, 0, 0, false);
            Heroes(part.transform, 0.3f);
            return part;
        }

        static void Heroes(Transform parent, float y)
        {
            for (int t = 1; t <= SettingVar.humanCount; t++)
                HeroParts(Art(((HumanType)t).ToString(), parent, 0, y, false), (HumanType)t);
        }

        /// <summary>The play field's flow: where enemies, items, coins and horses come from, and the bosses.</summary>
        static O_GameFlow GameFlow(Camera camera, Transform castle, Transform floor, Transform canvas, Transform hpBars, EZObjectPool heroHpBars)
        {
            GameObject go = Obj("GameFlow");
            O_GameFlow flow = Add<O_GameFlow>(go);
            Transform t = go.transform;
            flow.mainCamera = camera;
            flow.castleTrans = castle;
            flow.floorTrans = floor;
            flow.coinCreateLeftUpPos = Obj("ItemAreaLeftTop", t, -11, 5).transform;
            flow.coinCreateRightDownPos = Obj("ItemAreaRightBottom", t, 11, -2).transform;
            flow.attackStartPivot = Obj("AttackStartPivot", t, 0, -4).transform;

            GameObject shield = Art("Shield", castle, 0, 0, false, 12, 3);
            shield.tag = "ShieldCollider";
            shield.transform.localScale = Vector3.zero;
            Add<BoxCollider2D>(shield).size = new Vector2(12, 3);
            Add<O_ShieldCollider>(shield);
            flow.shieldObject = shield.transform;

            flow.enemyPool0 = Pool("Enemy0Pool", t, () => Enemy<ENEMY_0>("ENEMY_0"));
            flow.enemyPool1 = Pool("Enemy1Pool", t, () => Enemy<ENEMY_1>("ENEMY_1", "TelMoveTrigger", "TeleMove"));
            flow.enemyPool2 = Pool("Enemy2Pool", t, () => Enemy<ENEMY_2>("ENEMY_2", "DeadTrigger", "AfterDie"), 5);
            flow.enemyPool3 = Pool("Enemy3Pool", t, Enemy3);
            flow.enemyPool4 = Pool("Enemy4Pool", t, () => Enemy<ENEMY_4>("ENEMY_4"), 5);
            flow.enemyPool5 = Pool("Enemy5Pool", t, () => Enemy<ENEMY_5>("ENEMY_5"), 5);
            flow.enemyPool6 = Pool("Enemy6Pool", t, () => Enemy<ENEMY_6>("ENEMY_6"), 5);
            flow.enemyHpBarPool = Pool("EnemyHpBars", hpBars, () => HpBar("EnemyHpBar"), 30);
            flow.bossEnemyHpBarPool = Pool("BossEnemyHpBars", hpBars, () => HpBar("BossEnemyHpBar"), 2);
            flow.heroHpBarPool = heroHpBars;
            flow.coinPool = Pool("Coins", t, () => { GameObject c = Art("Coin"); Add<O_Coin>(c); return c; }, 20);
            flow.horsePool = Pool("Horses", t, Horse, 5);

            string[] items = { "Item0Shield", "Item1Laser", "Item2Fire", "Item3All", "Item4PowerUp", "Item5SpeedUp", "Item6EggHeal", "Item7Coin" };
            flow.itemPool = System.Array.ConvertAll(items, tag => Pool(tag + "Pool", t, () => Item(tag), 1));

            GameObject bossHpBar = HpBar("BossHpBar");
            bossHpBar.transform.SetParent(canvas, false);
            bossHpBar.transform.localPosition = new Vector3(640, 650, 0);
            bossHpBar.SetActive(false);
            flow.bossHpBar = bossHpBar;
            flow.bossObject = new GameObject[4];
            for (int b = 0; b < 4; b++) flow.bossObject[b] = Boss(b);
            return flow;
        }

        /// <summary>A UI bar whose child 0 is the front Image the scripts fill.</summary>
        static GameObject HpBar(string name)
        {
            GameObject bar = Ui(name, null);
            Add<Image>(bar);
            Image("Front", bar.transform);
            return bar;
        }

        /// <summary>An enemy: tag Enemy, collider, animator (with the clip events the scripts expect), and the
        /// children its Awake reads: 0 ice, 1 thunder, then the hit and sword effect animators (after a fire
        /// point for ENEMY_2; one unread child, the shadow, keeps their indices).</summary>
        static GameObject Enemy<T>(string name, string trigger = null, string message = null) where T : Component, new()
        {
            GameObject go = Art(name, null, 0, 0, true, 1, 1);
            go.tag = "Enemy";
            Add<BoxCollider2D>(go);
            Animator animator = Add<Animator>(go);
            if (trigger != null) animator.AddEvent(trigger, message, 0.5f);
            if (typeof(T) == typeof(ENEMY_2)) Add<Image>(go);
            Add<T>(go);
            Art("Ice", go.transform, 0, 0, false);
            Art("Thunder", go.transform, 0, 0, false);
            if (typeof(T) == typeof(ENEMY_2)) Obj("FirePos", go.transform, 0, -0.6f);
            Art("Shadow", go.transform, 0, -0.5f);
            Add<Animator>(Art("HitEffect", go.transform));
            Add<Animator>(Art("SwordEffect", go.transform));
            return go;
        }

        /// <summary>ENEMY_3 marches as a pair: the pooled parent walks down, the enemy (child 0) sways on its path.</summary>
        static GameObject Enemy3()
        {
            GameObject go = Obj("ENEMY_3");
            GameObject enemy = Enemy<ENEMY_3>("ENEMY_3 body");
            enemy.transform.SetParent(go.transform, false);
            DOTweenPath path = Add<DOTweenPath>(enemy);
            path.wps = new[] { new Vector3(0.8f, 0, 0), new Vector3(-0.8f, 0, 0), Vector3.zero };
            path.duration = 3;
            path.loops = -1;
            path.isLocal = path.relative = true;
            path.autoPlay = false;
            return go;
        }

        /// <summary>An item: the pooled parent holds the shadow (child 0) and the item with its tag.</summary>
        static GameObject Item(string tag)
        {
            GameObject go = Obj(tag);
            Art("Shadow", go.transform, 0, -0.4f);
            GameObject item = Art("Item", go.transform);
            item.tag = tag;
            Add<CircleCollider2D>(item);
            Add<O_Item>(item);
            return go;
        }

        /// <summary>A horse: tag Horse; child 0 the horse with the "pick me" mark as its child 1; children
        /// 1..18 the riders, one per HumanType (child 1 is also where the dragon picks the rider up).</summary>
        static GameObject Horse()
        {
            GameObject go = Art("Horse");
            go.tag = "Horse";
            Add<BoxCollider2D>(go);
            Add<O_Horse>(go);
            GameObject body = Obj("HorseBody", go.transform);
            Art("HorseShadow", body.transform, 0, -0.5f);
            Add<O_PickMe>(Art("PickMe", body.transform, 0, 1.2f));
            Heroes(go.transform, 0.5f);
            return go;
        }

        static GameObject HeroDieObject()
        {
            GameObject go = Obj("HeroDieObject");
            Art("Hero", go.transform);
            Art("Grave", go.transform);
            Add<O_HeroDieObject>(go);
            return go;
        }

        /// <summary>A boss (inactive until its wave): child 0 the head (O_BossDragon; its child 0 sprite, 1 the
        /// laser sphere, 2 and 3 the effect animators), children 1 and 2 the arms (child 0 each a sprite), then the
        /// three fire patterns (warning sprite with the fire zone as its child) and the rest marks.</summary>
        static GameObject Boss(int index)
        {
            GameObject go = Obj("Boss" + index, null, 0, 0, null, false);
            GameObject head = Obj("BossHead", go.transform, 0, 16, "Enemy");
            Add<CircleCollider2D>(head).radius = 2;
            Add<BoxCollider2D>(head).size = new Vector2(3, 5);
            O_BossDragon boss = Add<O_BossDragon>(head);
            Art("HeadImage", head.transform, 0, 0, true, 4, 4);
            GameObject sphere = Art("LaserSphere", head.transform, 0, -2, false);
            boss.laserSphere = sphere.transform;
            boss.laserAnimator = Add<Animator>(sphere);
            Add<Animator>(Art("HitEffect", head.transform));
            Add<Animator>(Art("SwordEffect", head.transform));
            boss.laserObject = Obj("BossLaser", head.transform);
            Add<LineRenderer>(boss.laserObject);
            BoxCollider2D laser = Add<BoxCollider2D>(boss.laserObject);
            laser.size = new Vector2(3, 30);
            laser.offset = new Vector2(0, -15);
            laser.enabled = false;
            Add<O_BossLaser>(boss.laserObject);
            foreach (float x in new[] { -5f, 5f })
                Art("ArmImage", Obj(x < 0 ? "ArmLeft" : "ArmRight", go.transform, x, 14).transform, 0, 0, true, 2, 4);

            boss.patternPool = new GameObject[3];
            for (int p = 0; p < 3; p++)
            {
                boss.patternPool[p] = Obj("FirePattern" + p, go.transform, 0, 0, null, false);
                for (int z = 0; z < 2 + p; z++)
                {
                    GameObject warning = Art("FireWarning", boss.patternPool[p].transform, -10 + 20f * (z + 0.5f) / (2 + p), -2, true, 3, 3);
                    GameObject fire = Art("Fire", warning.transform, 0, 0, true, 3, 3);
                    Add<BoxCollider2D>(fire).size = new Vector2(3, 3);
                    Add<O_BossFire>(fire);
                }
            }
            boss.headPos = Obj("HeadRest", go.transform, 0, 5).transform;
            boss.armPosY = Obj("ArmRest", go.transform, 0, 3).transform;
            return go;
        }
    }
}

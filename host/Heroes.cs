using System.Linq;
using EZObjectPools;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>What a hero child (index = its HumanType, under a dragon part or a horse) carries besides
        /// what InGame gives it: the hero (O_Human reads its type from its index) and, as its child, the
        /// collider tagged Hero that enemies and their shots hit.</summary>
        static void HeroParts(GameObject hero, HumanType type)
        {
            Add<O_Human>(hero);
            GameObject body = Obj("HeroBody", hero.transform, 0, 0, "Hero");
            Add<BoxCollider2D>(body).size = new Vector2(0.8f, 0.8f);
            Add<O_HeroDamageCollider>(body);
        }

        /// <summary>The in-game parts that answer the run's events (shots, mines, meteors, explosions,
        /// background), added at the end of InGame.</summary>
        static void RunParts(Transform root)
        {
            O_AttackPool pools = Add<O_AttackPool>(Obj("AttackPool", root));
            Transform t = pools.transform;
            pools.floor = Game.Find<O_GameFlow>().First().floorTrans;

            pools.heroArrowPool = Pool("HeroArrows", t, () => Shot<O_HeroArrow>("HeroArrow", null, 0.3f, 0.6f), 20);
            pools.magicBallPool = Pool("MagicBalls", t, () => Area<O_MagicBall>("MagicBall", 0.5f), 5);
            pools.firePool = Pool("Fires", t, () => Area<O_Fire>("Fire", 0.5f), 5);
            pools.heroMinePool = Pool("HeroMines", t, () => Area<O_HeroMine>("HeroMine", 0.5f), 5);
            pools.blackHolePool = Pool("BlackHoles", t, () => Area<O_BlackHole>("BlackHole", 1.5f), 2);
            pools.meteoPool = Pool("Meteos", t, () => Shot<O_Meteo>("Meteo", null, 0, 0), 3);
            pools.explosionHeroPool = Pool("HeroExplosions", t, () => Explosion<O_ExplosionHeroMeteo>("ExplosionHeroMeteo"), 3);

            pools.enemyAttackPool = new EZObjectPool[SettingVar.enemyCount];
            for (int i = 0; i < pools.enemyAttackPool.Length; i++)
            {
                string name = "EnemyAttack" + i;
                pools.enemyAttackPool[i] = Pool(name + "Pool", t, () => Shot<O_Arrow>(name, "EnemyAttack", 0.3f, 0.6f), 5);
            }
            pools.enemyMinePool = Pool("EnemyMines", t, () => Area<ENEMY_MINE>("EnemyMine", 0.5f), 3);

            pools.itemFirePool = Pool("ItemFires", t, () => Area<O_ItemFire>("ItemFire", 1f), 20);
            pools.itemMeteoPool = Pool("ItemMeteos", t, () => Shot<O_ItemMeteo>("ItemMeteo", null, 0, 0), 3);
            pools.explosionItemPool = Pool("ItemExplosions", t, () => Explosion<O_ExplosionItemMeteo>("ExplosionItemMeteo"), 3);

            O_BackGround back = Add<O_BackGround>(Game.Find<O_Castle>().First().back.gameObject);
            back.backGroundSprite = System.Enum.GetNames(typeof(BackGroundType)).Select(n => new Sprite(n)).ToArray();
        }

        /// <summary>A flying object; with a size, a box collider (and the tag its targets look for).</summary>
        static GameObject Shot<T>(string name, string tag, float width, float height) where T : Component, new()
        {
            GameObject go = Art(name, null, 0, 0, true, width, height);
            if (tag != null) go.tag = tag;
            if (width > 0) Add<BoxCollider2D>(go).size = new Vector2(width, height);
            Add<T>(go);
            return go;
        }

        /// <summary>An object that hits what enters its circle.</summary>
        static GameObject Area<T>(string name, float radius) where T : Component, new()
        {
            GameObject go = Art(name, null, 0, 0, true, radius * 2, radius * 2);
            Add<CircleCollider2D>(go).radius = radius;
            Add<T>(go);
            return go;
        }

        /// <summary>A meteor explosion; its clip calls FinishAnimation at its end.</summary>
        static GameObject Explosion<T>(string name) where T : Component, new()
        {
            GameObject go = Area<T>(name, 1.5f);
            Add<Animator>(go).AddEvent(null, "FinishAnimation", 0.5f);
            return go;
        }
    }
}

using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>What a hero child (index = its HumanType, under a dragon part or a horse) carries besides
        /// what InGame gives it.</summary>
        static void HeroParts(GameObject hero, HumanType type)
        {
        }

        /// <summary>The in-game parts that answer the run's events (shots, mines, meteors, explosions,
        /// background), added at the end of InGame.</summary>
        static void RunParts(Transform root)
        {
        }
    }
}

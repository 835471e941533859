namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Scene 2: the in-game scene.</summary>
        static void InGame()
        {
        }
    }
}

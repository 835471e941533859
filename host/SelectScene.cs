namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Scene 3: the egg select scene.</summary>
        static void Select()
        {
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts the program as its user does, with its own save file.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_PREFS_FILE", PrefsFile);
            UM_InAppPurchaseManager.Client.Reset();
            IronSourceEvents.Reset();
        }

        protected Game Start(string scene = "Title", float seconds = 1f)
        {
            var game = new Game(scene, echo: false);
            game.Do("wait " + seconds);
            return game;
        }

        /// <summary>Saves normal mode as cleared, which opens hard mode, and starts again.</summary>
        protected Game StartWithHardModeOpen()
        {
            M_EventManager.Instance.PostNotification(ZennoVia.EnumList.EVENT_TYPE.UPDATE_DB_IS_NORMAL_CLEAR, null, true);
            return Start();
        }

        protected static bool Printed(Game game, string text) => game.Log.Any(l => l != null && l.Contains(text));

        public void Dispose()
        {
            Assert.Empty(Engine.Errors);
            File.Delete(PrefsFile);
        }
    }
}

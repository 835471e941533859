/*
 * Drives the game host through the egg select and title scenes. Each test starts a scene with
 * Start, sends text commands through game.Do ("tap", "wait", "key", "show", and "press
 * Class.Method args"), and then checks Unity objects, Engine's active scene or the lines in
 * game.Log. LogState writes one log line for each state-machine call, so the state machine test
 * can check the order of Enter, Execute and Exit calls from the log alone.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using ZennoVia;
using ZennoVia.EnumList;

/// <summary>The README's state-machine example, word for word.</summary>
public class LogState : State
{
    /// <summary>
    /// Sets the protected stateType and returns the same component, so a state can be typed in the
    /// same expression that adds it.
    /// </summary>
    public LogState Of(STATE_TYPE type) { stateType = type; return this; }
    /// <summary>
    /// Each override logs its verb and the state type, for example "enter GAMEMANAGER_STAGE", which
    /// Job29 matches against the log.
    /// </summary>
    public override void Enter()   { Debug.Log("enter " + StateType); }
    public override void Execute() { Debug.Log("execute " + StateType); }
    public override void Exit()    { Debug.Log("exit " + StateType); }
}

namespace Tests
{
    /// <summary>Jobs 13 and 26-29: the egg select scene, the scene loader, locale text, drag threshold, state machine.</summary>
    public class SelectTests : GameTest
    {
        /// <summary>
        /// Compares the main camera's x, y and orthographic size to three decimal places: (0, 0, 9)
        /// is the whole egg row and (2, -0.85, 5) is the view zoomed onto the chosen egg.
        /// </summary>
        static void AtCamera(float x, float y, float size)
        {
            Camera camera = Camera.main;
            Assert.Equal(x, camera.transform.position.x, 3);
            Assert.Equal(y, camera.transform.position.y, 3);
            Assert.Equal(size, camera.orthographicSize, 3);
        }

        [Fact]
        public void Job13_ChooseAnEgg()
        {
            Game game = Start("Select");
            GameObject[] eggs = Game.Find<M_SelectUIManager>().Single().eggList;

            // No egg is chosen at the start: a tap at egg 3's screen point chooses it by its tag.
            AtCamera(0, 0, 9);
            // The 0.5 s wait lets the camera finish moving before its position is checked.
            game.Do("tap 720 360");
            game.Do("wait 0.5");
            AtCamera(2, -0.85f, 5);
            // Only index 3 stays active. Egg 1 is both inactive and has alpha 0, so the hidden
            // eggs are faded as well as switched off.
            Assert.Equal(new[] { false, false, false, true, false, false }, eggs.Select(e => e.activeSelf));
            Assert.Equal(0f, eggs[1].GetComponent<SpriteRenderer>().color.a);
            game.Do("show");
            Assert.True(Printed(game, "StartText: START"));

            // Going back restores every egg to active with alpha 1 and returns the camera to the
            // full view.
            game.Do("press M_SelectUIManager.ClickEggBack");
            game.Do("wait 0.5");
            AtCamera(0, 0, 9);
            Assert.All(eggs, e => Assert.True(e.activeSelf && e.GetComponent<SpriteRenderer>().color.a == 1));

            M_SelectUIManager select = Game.Find<M_SelectUIManager>().Single();
            // Escape opens the exit panel and sets timeScale to 0. ClickExit with true closes the
            // panel again.
            game.Do("key escape");
            game.Do("wait 0.2");
            Assert.True(select.gameExitPanel.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            game.Do("press M_SelectUIManager.ClickExit true");
            game.Do("wait 0.2");
            Assert.False(select.gameExitPanel.activeSelf);

            // After the 1 s wait, ClickStart has loaded the scene at build index 2.
            game.Do("press M_SelectUIManager.ClickStart");
            game.Do("wait 1");
            Assert.Equal(2, Engine.ActiveSceneIndex);
        }

        [Fact]
        public void Job26_SceneLoader()
        {
            Game game = Start("Select");
            Assert.Equal("Select", Engine.ActiveScene);

            // The fields are set after the component is added, so the loader must read them later
            // rather than when it is added. With loadSec 1, the scene is still Select at 0.9 s and
            // is Title by 1.1 s.
            O_Load load = Scenes.Add<O_Load>(Scenes.Obj("AsyncLoad"));
            load.targetScene = "Title";
            load.isAsync = true;
            load.loadSec = 1;
            game.Do("wait 0.9");
            Assert.Equal("Select", Engine.ActiveScene);
            game.Do("wait 0.2");
            Assert.Equal("Title", Engine.ActiveScene);
        }

        [Fact]
        public void Job27_LocaleText()
        {
            Game game = Start("Title");
            game.Do("show");
            // The expected text is built from the same PreciseLocale calls, so the check holds
            // whatever locale the host reports.
            Assert.True(Printed(game, "LocaleText: LANGUAGE ID: " + PreciseLocale.GetLanguageID() + "  / LANGUAGE: " + PreciseLocale.GetLanguage()));
            Assert.True(Printed(game, "CURRENCY CODE: " + PreciseLocale.GetCurrencyCode() + "  /  CURRENCY SYMBOL: " + PreciseLocale.GetCurrencySymbol()));
        }

        [Fact]
        public void Job28_DragThreshold()
        {
            // Only the start is needed: the drag threshold is already set once Title has loaded.
            Start("Title");
            // 0.5 cm at 320 dpi: (int)(0.5 * 320 / 2.54) = (int)62.99.
            Assert.Equal(62, Game.Find<EventSystem>().Single().pixelDragThreshold);
        }

        [Fact]
        public void Job29_StateMachine()
        {
            Game game = Start("Select", 0.1f);
            GameObject gameObject = new GameObject("Fsm");

            StateManager fsm = gameObject.AddComponent<StateManager>();
            LogState title = gameObject.AddComponent<LogState>().Of(STATE_TYPE.GAMEMANAGER_TITLE);
            LogState stage = gameObject.AddComponent<LogState>().Of(STATE_TYPE.GAMEMANAGER_STAGE);
            // The first state added becomes CurrentState without its Enter being called, which is
            // why no "enter " line is printed.
            fsm.AddState(title);
            fsm.AddState(stage);
            Assert.Same(title, fsm.CurrentState);
            Assert.False(Printed(game, "enter "));

            // ChangeState calls Exit on the old state, then Enter on the new one, and records the
            // old type in BeforeStateType.
            fsm.ChangeState(stage);
            Assert.Equal(new[] { "exit GAMEMANAGER_TITLE", "enter GAMEMANAGER_STAGE" }, game.Log.TakeLast(2));
            Assert.Equal(STATE_TYPE.GAMEMANAGER_TITLE, fsm.BeforeStateType);
            // Execute runs on a later frame, so a short wait is needed before the current state
            // logs "execute".
            game.Do("wait 0.05");
            Assert.Equal("execute GAMEMANAGER_STAGE", game.Log.Last());

            // ReturnState looks a state up by the int of its STATE_TYPE. After RemoveState it
            // returns null for that type, while other states are still found.
            Assert.Same(title, fsm.ReturnState((int)STATE_TYPE.GAMEMANAGER_TITLE));
            fsm.RemoveState(STATE_TYPE.GAMEMANAGER_TITLE);
            Assert.Null(fsm.ReturnState((int)STATE_TYPE.GAMEMANAGER_TITLE));
            Assert.Same(stage, fsm.ReturnState((int)STATE_TYPE.GAMEMANAGER_STAGE));
        }
    }
}

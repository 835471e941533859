using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>One run of the program: the scenes registered, the load scene started, and the typed commands.</summary>
    public class Game
    {
        /// <summary>Every line the game and the plug-ins printed.</summary>
        public readonly List<string> Log = new List<string>();
        Vector2 pointer;

        public Game(string targetScene = "Title", bool echo = true)
        {
            Engine.Reset();
            Engine.Output = line => { Log.Add(line); if (echo) Console.WriteLine(line); };
            Scenes.Register(targetScene);
            Engine.LoadScene(0);
            Engine.Step();
        }

        public bool Quit => Engine.QuitRequested;

        /// <summary>Runs one typed command; every command but show and quit lasts at least one frame.</summary>
        public void Do(string line)
        {
            string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = w.Length > 1 ? w[1].Trim() : "";
            switch (w[0].ToLowerInvariant())
            {
                case "wait": Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return;
                case "press": Press(arg); break;
                case "key": Input.PressKey(KeyCode.Escape); break;
                case "touch": pointer = Point(arg); EventSystem.PointerDown(pointer); break;
                case "drag": pointer = Point(arg); EventSystem.Drag(pointer); break;
                case "release": EventSystem.PointerUp(pointer); break;
                case "tap": Input.Click(Point(arg)); break;
                case "popup": if (!MNPopup.Press(arg)) Engine.Output("no popup action '" + arg + "'"); break;
                case "show": Show(); return;
                case "quit": Engine.QuitRequested = true; return;
                default: Engine.Output("unknown command: " + w[0]); return;
            }
            Engine.Step();
        }

        static Vector2 Point(string arg)
        {
            float[] v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector2(v[0], v[1]);
        }

        /// <summary>What a UI button or EventTrigger bound to Component.Method does: calls it on the active component.</summary>
        void Press(string arg)
        {
            string[] w = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string[] cm = w[0].Split('.');
            MonoBehaviour target = Find<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == cm[0] && b.isActiveAndEnabled);
            MethodInfo method = target?.GetType().GetMethods().FirstOrDefault(m => m.Name == cm[1] && m.GetParameters().Length == (w.Length > 1 ? 1 : 0));
            if (method == null) { Engine.Output("nothing to press: " + arg); return; }
            string press = string.Join(" ", w);
            string refused = Find<Pressable>().Select(p => p.Refusal(press)).FirstOrDefault(r => r != null);
            if (refused != null) { Engine.Output("not pressed: " + refused); return; }
            object[] args = w.Length > 1 ? new[] { Convert(w[1], method.GetParameters()[0].ParameterType) } : null;
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.Output("ERROR " + e.InnerException); Engine.Errors.Add(e.InnerException.ToString()); }
        }

        /// <summary>The control that stands for a press ("Component.Method argument"), and the lock over it.</summary>
        public class Pressable : MonoBehaviour
        {
            public string Press;
            public Behaviour Control;
            public GameObject Cover;

            public string Refusal(string press) =>
                !string.Equals(press, Press, StringComparison.OrdinalIgnoreCase) ? null
                : !Control.isActiveAndEnabled ? Control.name + " is inactive or disabled"
                : Control is Button b && !b.interactable ? Control.name + " is not interactable"
                : Cover != null && Cover.activeInHierarchy ? Control.name + " is under " + Cover.name : null;
        }

        static object Convert(string value, Type type) =>
            type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

        /// <summary>Every component of type T in the loaded scenes.</summary>
        public static IEnumerable<T> Find<T>() => Engine.Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<T>());

        /// <summary>The active scene, every visible Text (active, not transparent, not scaled to nothing), the visible
        /// buttons that can't be pressed, and an open popup.</summary>
        public void Show()
        {
            Engine.Output("scene: " + Engine.ActiveScene);
            foreach (Text t in Find<Text>())
                if (t.isActiveAndEnabled && t.color.a > 0 && t.text.Length > 0 && t.transform.lossyScale.x * t.transform.lossyScale.y != 0) Engine.Output("  " + t.name + ": " + t.text.Replace("\n", " / "));
            foreach (Button b in Find<Button>())
                if (b.isActiveAndEnabled && !b.interactable) Engine.Output("  (disabled) " + b.name);
            if (MNPopup.Current != null) Engine.Output("  popup: " + MNPopup.Current);
        }
    }
}

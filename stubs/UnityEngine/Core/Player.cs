// Stand-in of the Unity player: the host registers scenes by name, loads the first one and hands typed input to it.
// The commands below are the same calls the tests make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EnginePlayer
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;
        private static readonly Dictionary<string, (Action<string> run, string help)> extraCommands = new Dictionary<string, (Action<string>, string)>();

        // Decide, for `show`, which components are screens and which screens are drawn (set by the host).
        public static Func<Component, bool> IsScreen = c => false;

        public static Func<Component, bool> IsShown = c => true;

        // The handlers (TYPE.METHOD) that the scenes' buttons are wired to: the only ones Press calls (set by the host).
        public static readonly HashSet<string> Wired = new HashSet<string>();

        // Game time that runs after each command, so that what the command started can happen.
        public static float SettleSeconds = 1f;

        public static TextWriter Output = Console.Out;

        public static IReadOnlyList<string> Errors => Engine.Errors;

        public static bool QuitRequested => Application.QuitRequested;

        // build places the scene's root objects; filled, if given, sets what the scene file saved in the objects the engine
        // filled in afterwards (before any of them wakes).
        public static void RegisterScene(string name, Action build, Action filled = null)
        {
            Engine.Scenes.RemoveAll(s => s.name == name);
            Engine.Scenes.Add((name, build, filled));
        }

        public static void AddCommand(string name, Action<string> run, string help) => extraCommands[name] = (run, help);

        public static void LoadScene(string name)
        {
            Engine.LoadSceneNow(name);
            Engine.EndCommand();
        }

        public static void Reset() => Engine.Reset();

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
                Engine.Step(FrameTime);
        }

        // Runs the frames of that much game time, then goes on running frames, at most ten seconds of real time,
        // while a coroutine waits on outside work, so that a web request or a query has answered before the next command.
        public static void Seconds(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds / FrameTime - 0.001f));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (Engine.WaitingOnOutsideWork() && watch.ElapsedMilliseconds < 10000 && !QuitRequested)
            {
                System.Threading.Thread.Sleep(1);
                Engine.Step(FrameTime);
            }
        }

        // Runs frames until ready() holds (at most maxSeconds of game time), then settles as after a command.
        public static void Until(Func<bool> ready, float maxSeconds)
        {
            for (float waited = 0f; !ready() && waited < maxSeconds && !QuitRequested; waited += FrameTime)
                Engine.Step(FrameTime);
            Seconds(SettleSeconds);
        }

        public static void Key(KeyCode key)
        {
            Input.Down.Add(key);
            Frames(1);
        }

        // ---- finding objects ----

        // The names from the root down; the second and later of several siblings with one name are NAME#2, NAME#3, ...
        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                int same = t.parent == null ? 0 : t.parent.children.TakeWhile(c => c != t).Count(c => c.name == t.name);
                parts.Insert(0, same == 0 ? t.name : t.name + "#" + (same + 1));
            }
            return string.Join("/", parts);
        }

        public static GameObject Find(string path)
        {
            GameObject[] all = Engine.LiveObjects().Where(g => !g.isAsset).ToArray();
            IEnumerable<GameObject> matches = all.Where(g => PathOf(g) == path);
            if (!matches.Any())
                matches = all.Where(g => PathOf(g).EndsWith("/" + path, StringComparison.Ordinal) || g.name == path);
            GameObject[] found = matches.OrderByDescending(g => g.activeInHierarchy).ToArray();
            if (found.Length == 0)
                throw new ArgumentException("no object at " + path);
            return found[0];
        }

        public static T Find<T>(string path) where T : Component
        {
            T component = Find(path).GetComponent<T>();
            if (component == null)
                throw new ArgumentException(path + " has no " + typeof(T).Name);
            return component;
        }

        // ---- input ----

        // Presses and releases the pointer on the object at path, as a mouse click does.
        public static void Click(string path)
        {
            GameObject target = Find(path);
            if (!target.activeInHierarchy)
                throw new InvalidOperationException(path + " is not active");
            var data = new PointerEventData(EventSystem.current) { position = Vector2.zero, pointerEnter = target };
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Engine.EndCommand();
        }

        // Presses the pointer on FROM, holds it, drags it onto TO and releases it there, as a mouse drag does: the pointer
        // enters and leaves the objects on its way, and the drag handler above FROM gets begin, drag and end.
        public static void Drag(string from, string to)
        {
            GameObject source = Find(from), target = Find(to);
            foreach (var (path, go) in new[] { (from, source), (to, target) })
                if (!go.activeInHierarchy)
                    throw new InvalidOperationException(path + " is not active");
            var data = new PointerEventData(EventSystem.current) { position = Vector2.zero, pointerEnter = source, pointerPress = source };
            Execute<IPointerEnterHandler>(source, h => h.OnPointerEnter(data), true);
            Execute<IPointerDownHandler>(source, h => h.OnPointerDown(data));
            Input.Held = true;
            Seconds(0.5f);
            GameObject dragged = Handler<IDragHandler>(source);
            data.pointerDrag = dragged;
            // Here begin drag is sent before the pointer moves, and no initialize-potential-drag
            // event is sent on press; Unity's input module sends that event on press and begins a
            // drag only after the pointer moves past the drag threshold.
            if (dragged != null)
                Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            var left = Above(source).Except(Above(target)).ToList();
            var entered = Above(target).Except(Above(source)).Reverse().ToList();
            data.position = new Vector2(1f, 1f);
            foreach (GameObject go in left)
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data), true);
            data.pointerEnter = target;
            foreach (GameObject go in entered)
                Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data), true);
            if (dragged != null)
                Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            Frames(1);
            Input.Held = false;
            // On release this sends only pointer up and end drag, unlike Unity's input module,
            // which also sends a drop event to the object under the pointer.
            Execute<IPointerUpHandler>(source, h => h.OnPointerUp(data));
            if (dragged != null)
                Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            Engine.EndCommand();
        }

        private static IEnumerable<GameObject> Above(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                yield return t.gameObject;
        }

        private static GameObject Handler<T>(GameObject target) =>
            Above(target).FirstOrDefault(go => go.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled));

        private static void Execute<T>(GameObject target, Action<T> call, bool onlyThis)
        {
            foreach (T handler in target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray())
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
        }

        private static void Execute<T>(GameObject target, Action<T> call)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                T[] handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0)
                    continue;
                foreach (T handler in handlers)
                    try
                    {
                        call(handler);
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                return;
            }
        }

        // Types text into the input field at path and ends the edit.
        public static void Type(string path, string text)
        {
            InputField field = Find<InputField>(path);
            if (!field.isActiveAndEnabled || !field.interactable)
                throw new InvalidOperationException(path + " is not editable");
            Guard(() =>
            {
                field.text = text;
                field.onEndEdit.Invoke(field.text);
            });
        }

        // Picks an option, by its text or its index, in the dropdown at path.
        public static void Pick(string path, string option)
        {
            GameObject go = Find(path);
            Component dropdown = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetProperty("options") != null && c.GetType().GetProperty("value") != null)
                ?? throw new ArgumentException(path + " is not a dropdown");
            var options = (IList)dropdown.GetType().GetProperty("options").GetValue(dropdown);
            int index = -1;
            for (int i = 0; i < options.Count; i++)
                if ((string)options[i].GetType().GetField("text")?.GetValue(options[i]) == option
                    || (string)options[i].GetType().GetProperty("text")?.GetValue(options[i]) == option)
                    index = i;
            if (index < 0 && !int.TryParse(option, out index))
                throw new ArgumentException("no option " + option);
            Guard(() => dropdown.GetType().GetProperty("value").SetValue(dropdown, index));
        }

        // Calls a public method of a scene component, as a button that a scene file wired to it would.
        public static object Press(string typeName, string methodName, params string[] args)
        {
            if (!Wired.Contains(typeName + "." + methodName))
                throw new ArgumentException(typeName + "." + methodName + " is not wired to a button");
            Component target = Engine.LiveObjects().Where(g => !g.isAsset).OrderByDescending(g => g.activeInHierarchy)
                .SelectMany(g => g.components).FirstOrDefault(c => !c.destroyed && c.GetType().Name == typeName)
                ?? throw new ArgumentException("no " + typeName + " in the scene");
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new ArgumentException(typeName + " has no public " + methodName + " with " + args.Length + " arguments");
            object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            object result = null;
            Guard(() => result = method.Invoke(target, values));
            return result;
        }

        private static object Convert(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
            Engine.EndCommand();
        }

        // ---- output ----

        // The active screens, each with its visible texts and the controls that can be used.
        // The drawn screens, then what is drawn outside any screen (under the name of its root object).
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scene " + Engine.ActiveScene);
            GameObject[] active = Engine.LiveObjects().Where(g => !g.isAsset && g.activeInHierarchy).ToArray();
            foreach (GameObject go in active)
            {
                Component screen = ScreenOf(go);
                if (screen != null && IsShown(screen))
                {
                    sb.AppendLine("[" + screen.GetType().Name + "] " + PathOf(go));
                    Describe(go, sb);
                }
            }
            foreach (GameObject root in active.Where(g => g.transform.parent == null && ScreenOf(g) == null))
            {
                var rest = new StringBuilder();
                Describe(root, rest);
                if (rest.Length > 0)
                    sb.Append("[" + root.name + "]" + Environment.NewLine + rest);
            }
            return sb.ToString();
        }

        private static Component ScreenOf(GameObject go) => go.components.FirstOrDefault(c => c is Behaviour b && b.enabled && IsScreen(c));

        private static void Describe(GameObject go, StringBuilder sb)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                if (InsideScreen(c.transform, go.transform))
                    continue;
                string path = PathOf(c.gameObject);
                switch (c)
                {
                    case Text text when text.enabled && !string.IsNullOrEmpty(text.text):
                        sb.AppendLine("  text   " + path + " = " + text.text.Replace("\n", "\\n"));
                        break;
                    case Button button:
                        sb.AppendLine("  button " + path + (button.interactable ? "" : " (disabled)"));
                        break;
                    case Toggle toggle:
                        sb.AppendLine("  toggle " + path + " = " + (toggle.isOn ? "on" : "off"));
                        break;
                    case InputField input:
                        sb.AppendLine("  input  " + path);
                        break;
                    default:
                        if (c.GetType().GetProperty("options") != null && c.GetType().GetProperty("value") != null && c is Selectable)
                            sb.AppendLine("  pick   " + path + " = " + c.GetType().GetProperty("value").GetValue(c));
                        break;
                }
            }
        }

        // Whether a screen below top holds it: a screen's contents are listed with that screen.
        private static bool InsideScreen(Transform t, Transform top)
        {
            for (; t != null && t != top; t = t.parent)
                if (ScreenOf(t.gameObject) != null)
                    return true;
            return false;
        }

        // ---- the typed input loop ----

        public static void Run(TextReader input, float startSeconds)
        {
            Seconds(startSeconds);
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit" || line == "exit")
                    break;
                int errors = Engine.Errors.Count;
                try
                {
                    if (RunCommand(line))
                        Seconds(SettleSeconds);
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
                {
                    Output.WriteLine("error: " + e.Message);
                }
                for (int i = errors; i < Engine.Errors.Count; i++)
                    Output.WriteLine("exception: " + Engine.Errors[i].Split('\n')[0]);
            }
            Output.Flush();
        }

        // Returns whether the command changes the game, so that frames should run after it.
        private static bool RunCommand(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string command = words[0];
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] split = rest.Split(new[] { ' ' }, 2);
            string first = split[0], second = split.Length > 1 ? split[1] : "";
            switch (command)
            {
                case "click":
                    Click(rest);
                    return true;
                case "type":
                    Type(first, second);
                    return true;
                case "pick":
                    Pick(first, second);
                    return true;
                case "press":
                    string[] parts = rest.Split(' ');
                    string[] target = parts[0].Split('.');
                    object result = Press(target[0], target[1], parts.Skip(1).ToArray());
                    if (result != null)
                        Output.WriteLine(result);
                    return true;
                case "drag":
                    Drag(first, second);
                    return true;
                case "key":
                    Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    return true;
                case "frames":
                    Frames(int.Parse(rest, CultureInfo.InvariantCulture));
                    return false;
                case "seconds":
                    Seconds(float.Parse(rest, CultureInfo.InvariantCulture));
                    return false;
                case "show":
                    Output.Write(Show());
                    return false;
                case "help":
                    Output.WriteLine(Help());
                    return false;
            }
            if (!extraCommands.TryGetValue(command, out var extra))
                throw new ArgumentException("unknown command " + command + " (help lists them)");
            extra.run(rest);
            Engine.EndCommand();
            return true;
        }

        private static string Help()
        {
            var sb = new StringBuilder();
            sb.AppendLine("click PATH            press and release the pointer on an object (button, toggle, ...)");
            sb.AppendLine("type PATH TEXT        type TEXT into an input field and end the edit");
            sb.AppendLine("pick PATH OPTION      pick an option (its text or index) in a dropdown");
            sb.AppendLine("press TYPE.METHOD ARGS  call a public handler of a scene component, as a wired button does");
            sb.AppendLine("drag FROM TO          press the pointer on FROM, drag it onto TO and release it there");
            sb.AppendLine("key NAME              press a key (Escape, Tab) for one frame");
            sb.AppendLine("frames N | seconds T  run frames");
            sb.AppendLine("show                  list the active screens with their texts and controls");
            foreach (var extra in extraCommands)
                sb.AppendLine(extra.Key.PadRight(22) + extra.Value.help);
            sb.Append("quit");
            return sb.ToString();
        }
    }
}

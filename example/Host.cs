// The console host: plays Unity's part. It starts the scene on a phone's platform, runs a frame loop of
// 1/30 s, and takes one command a line from standard input (see README.md).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Atlas;
using DiscoDave;
using FENBENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// Length of every simulated frame in seconds. Execute ends each command with one frame of
        /// this length, and wait turns seconds into a count of these frames.
        /// </summary>
        public const float FRAME = 1f / 30f;

        /// <summary>
        /// Holds one [Atlas.Dependency] field for Inject to fill from the bindings made in
        /// Main.Start. Stack uses it to reach the ScreenStack without a scene object.
        /// </summary>
        private class Probe
        {
            [Atlas.Dependency] public ScreenStack Stack;
        }

        /// <summary>
        /// The first argument, if given, names a RuntimePlatform without regard to case; otherwise
        /// the platform is Android. Reading stops at end of input or at a line reading quit, and
        /// blank lines are skipped. A failing command prints its message after "! ". A
        /// TargetInvocationException is unwrapped so that an error thrown inside a method run by
        /// call shows its own text. The state is printed after every non-blank command, whether it
        /// failed or not.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0], true) : RuntimePlatform.Android);
            Console.WriteLine(Describe());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                try
                {
                    Execute(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
                Console.WriteLine(Describe());
            }
            Engine.Quit();
        }

        // Plays a phone of that platform: builds the scene and runs its first frame, in which Main starts.
        public static void Start(RuntimePlatform platform)
        {
            // Set before the scene is built and its first frame runs, so Main.Start reads this
            // platform when it picks platform-specific services.
            Application.platform = platform;
            SceneManager.SceneBuilder = SceneBuilder.Build;
            SceneBuilder.Build();
            Engine.Frame(FRAME);
        }

        public static void Execute(string line)
        {
            // Splits at the first space only, so everything after the command word stays together:
            // "swipe 0 200" gives arg "0 200". Without that text arg is null, and a command that
            // needs it throws; Main reports the error.
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim() : null;
            switch (words[0])
            {
                case "left": Input.PressKey(KeyCode.LeftArrow); break;
                case "right": Input.PressKey(KeyCode.RightArrow); break;
                case "up": Input.PressKey(KeyCode.UpArrow); break;
                case "down": Input.PressKey(KeyCode.DownArrow); break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(arg, true)); break;
                case "swipe": Swipe(arg.Split(' ').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray()); break;
                case "wait":
                    // Rounds seconds to frames and runs one frame fewer, because the frame at the
                    // end of Execute is the last one. "wait 1" gives 30 frames, 29 here plus 1,
                    // and "wait 0" still runs that single frame.
                    int frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FRAME);
                    for (int i = 1; i < frames; i++) Engine.Frame(FRAME);
                    break;
                case "call": Call(arg); break;
                case "click": Click(arg); break;
                case "drag": Drag(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                default: throw new ArgumentException("unknown command: " + words[0]);
            }
            // Each command is followed by one frame, so Update methods see the pressed key, finger
            // or call result before Describe prints.
            Engine.Frame(FRAME);
        }

        // The finger is down at the screen's centre for a frame, then moved by (DX, DY).
        private static void Swipe(float[] delta)
        {
            // Uses the first two numbers of arg as DX and DY. The second press is read in the
            // frame that Execute runs afterwards.
            var centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Input.PressMouse(centre);
            Engine.Frame(FRAME);
            Input.PressMouse(centre + new Vector3(delta[0], delta[1], 0));
        }

        // What a scene button wired to that public method of the active instance does.
        private static void Call(string arg)
        {
            // arg has the form "Type.Method value". Type is the class name without its namespace,
            // and the first active, enabled behaviour of that class is used. Each parameter gets
            // the same value text, converted to its type, so a method with parameters needs that
            // text. An overloaded method name makes GetMethod throw.
            string[] parts = arg.Split(' ', 2);
            string[] target = parts[0].Split('.');
            var instance = Resources.FindObjectsOfTypeAll<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == target[0] && b.isActiveAndEnabled)
                ?? throw new ArgumentException("no active " + target[0]);
            var method = instance.GetType().GetMethod(target[1], BindingFlags.Instance | BindingFlags.Public)
                ?? throw new ArgumentException("no public method " + arg);
            object[] args = method.GetParameters().Select(p => Convert.ChangeType(parts[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            method.Invoke(instance, args);
        }

        private static void Click(string name)
        {
            // Takes the first active, interactable button whose GameObject name equals the text,
            // or whose enclosing banner texts contain it. Its onClick listeners then run directly,
            // with no pointer events.
            var button = Resources.FindObjectsOfTypeAll<Button>().FirstOrDefault(b => b.isActiveAndEnabled && b.interactable && (b.name == name || BannerText(b).Contains(name)))
                ?? throw new ArgumentException("no active button " + name);
            button.onClick.Invoke();
        }

        private static string BannerText(Button button)
        {
            // Climbs from the button itself through its parents to the nearest object with a
            // StackableBanner, then joins all Text under that object with spaces.
            Transform t = button.transform;
            while (t != null && t.GetComponent<StackableBanner>() == null) t = t.parent;
            return t == null ? string.Empty : string.Join(" ", t.GetComponentsInChildren<Text>().Select(x => x.text));
        }

        private static void Drag(float dx)
        {
            // Fires begin-drag on every handler under the first active ScrollRect, shifts its
            // content sideways by dx, then fires end-drag. The handlers therefore see a drag that
            // has already moved.
            var scroll = Resources.FindObjectsOfTypeAll<ScrollRect>().FirstOrDefault(s => s.isActiveAndEnabled)
                ?? throw new ArgumentException("no active scroll");
            var data = new PointerEventData();
            foreach (var handler in scroll.GetComponentsInChildren<IBeginDragHandler>()) handler.OnBeginDrag(data);
            scroll.content.anchoredPosition += new Vector2(dx, 0);
            foreach (var handler in scroll.GetComponentsInChildren<IEndDragHandler>()) handler.OnEndDrag(data);
        }

        public static ScreenStack Stack()
        {
            // Makes a new Probe on each call. Inject fills it with the ScreenStack bound by
            // Main.Start, so this works only after the first frame.
            var probe = new Probe();
            probe.Inject();
            return probe.Stack;
        }

        // The screen stack, then the active texts of the top screen.
        public static string Describe()
        {
            // Reads ScreenStack's private _stack list by reflection and joins each entry's Id with
            // " > " inside brackets. When the top screen is a Component, one name=text line is
            // added for each enabled, non-empty Text under it.
            var stack = (IList)typeof(ScreenStack).GetField("_stack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Stack());
            var ids = stack.Cast<ScreenStack.Entry>().Select(e => e.Id.ToString());
            var text = new StringBuilder("[" + string.Join(" > ", ids) + "]");
            if (Stack().Top().Screen is Component top)
            {
                foreach (var t in top.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text.Length > 0))
                {
                    text.Append("\n  ").Append(t.name).Append('=').Append(t.text);
                }
            }
            return text.ToString();
        }
    }
}

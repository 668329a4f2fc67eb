// The host's command runner: starts the engine stand-in and carries out typed lines, in real time or stepped at once (tests).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runner wraps the given writer in a CaptureWriter so that Execute and WaitFor can return the text
/// written during a command while that text still reaches the real output. Start sets up
/// EngineHost, and Step, Execute and WaitFor then drive it frame by frame.
/// </summary>
public class Runner
{
    public const int FramesPerSecond = 30;
    const float FrameTime = 1f / FramesPerSecond;

    readonly CaptureWriter output;
    readonly bool realTime;
    readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    /// <summary>
    /// The clock time, in seconds, at which the next real-time frame is due. It starts at 0 and is
    /// used only when realTime is set.
    /// </summary>
    double nextFrame;

    /// <summary>
    /// Only the quit command sets this, and Program's read loop stops on it.
    /// </summary>
    public bool QuitRequested { get; private set; }

    /// <param name="output">Where every log line and every answer goes.</param>
    /// <param name="realTime">Frames at 30 per second of real time; otherwise each frame runs at once.</param>
    public Runner(TextWriter output, bool realTime = false)
    {
        // Every write goes through this wrapper, including the log lines EngineHost receives in
        // Start, so captures see them all.
        this.output = new CaptureWriter(output);
        this.realTime = realTime;
    }

    /// <summary>Sets up the engine (data folder), the scene table and the start-up methods, then loads the first scene.</summary>
    public void Start(string persistentDataPath, string firstScene)
    {
        EngineHost.Init(persistentDataPath, output);
        Scenes.Register();
        EngineHost.RunStartupMethods(typeof(Initializer).Assembly);
        EngineHost.LoadScene(firstScene);
    }

    /// <summary>Runs frames of 1/30 s.</summary>
    public void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            if (realTime)
            {
                // Each frame is scheduled one FrameTime after the last, but never more than one
                // frame behind the clock, so a long pause is not followed by a burst of catch-up
                // frames. Example: with nextFrame 1.0 and the clock at 3.0, max(1.0333, 2.9667)
                // gives 2.9667, the wait is negative, and the frame runs at once.
                nextFrame = Math.Max(nextFrame + FrameTime, clock.Elapsed.TotalSeconds - FrameTime);
                double wait = nextFrame - clock.Elapsed.TotalSeconds;
                // A wait of zero or less means the runner is late, so the frame runs without
                // sleeping.
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            // Game time advances by the fixed FrameTime whether or not real time kept up.
            EngineHost.Frame(FrameTime);
        }
    }

    /// <summary>
    /// For answers that come over the network in real time: runs frames at 30 per second of real
    /// time until a line holding text is written (or maxSeconds pass); returns what was written.
    /// </summary>
    public string WaitFor(string text, float maxSeconds)
    {
        // Capture starts before the loop, so a matching line written by an earlier frame is not
        // counted but one written by the first frame here is.
        output.BeginCapture();
        System.Diagnostics.Stopwatch waited = System.Diagnostics.Stopwatch.StartNew();
        // The loop stops on whichever comes first: the text appearing in what was written since
        // BeginCapture, or maxSeconds of real time. With maxSeconds 0 no frame runs.
        while (!output.Captures(text) && waited.Elapsed.TotalSeconds < maxSeconds)
        {
            // This sleeps a flat 33 ms (integer 1000 / 30) instead of following Step's nextFrame
            // schedule.
            Thread.Sleep(1000 / FramesPerSecond);
            EngineHost.Frame(FrameTime);
        }
        return output.EndCapture();
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any system locale. A bad number
    /// throws FormatException, which Execute reports.
    /// </summary>
    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
    /// <summary>
    /// Seconds become rounded frames, at least one. "0.5" gives 15 frames; "0.01" rounds 0.3 to 0
    /// and is raised to 1.
    /// </summary>
    static int Frames(string seconds) { return Math.Max(1, (int)Math.Round(Number(seconds) * FramesPerSecond)); }

    /// <summary>Carries out one typed line; returns what was written meanwhile.</summary>
    public string Execute(string line)
    {
        output.BeginCapture();
        // Removing empty entries lets repeated spaces separate words. A blank line gives no words,
        // so nothing runs.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words.Length > 0)
            {
                Run(line.Trim(), words);
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidCastException)
        {
            // Bad or missing arguments (unparsable numbers, unknown key names, too few words,
            // unconvertible handler arguments) become one "?" line and the read loop goes on.
            // Other exception types still propagate.
            output.WriteLine("? " + line.Trim() + ": " + e.Message);
        }
        return output.EndCapture();
    }

    void Run(string line, string[] words)
    {
        // Built-in commands are matched first. Any other first word is treated as a handler name
        // on the scene's scripts.
        switch (words[0])
        {
            case "wait":
                Step(Frames(words[1]));
                break;
            case "key":
                // The key name is matched ignoring case. An unknown name throws ArgumentException.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                Input.HostSetKey(key, true);
                Step(Frames(words[2]));
                // After holding the key for the given time, the runner releases it and runs one
                // more frame so the release is seen.
                Input.HostSetKey(key, false);
                Step(1);
                break;
            case "drag":
                // Words 1 to 4 are the start x, y and end x, y, and word 5 is the duration. Fewer
                // than six words throws IndexOutOfRangeException.
                Drag(words.Skip(1).Take(4).Select(Number).ToArray(), Frames(words[5]));
                break;
            case "show":
                Show();
                break;
            case "click":
                // The button text is the rest of the line, so it may contain spaces: "click Play
                // Now" looks for "Play Now".
                string text = line.Substring(words[0].Length).Trim();
                if (!EngineHost.GuiHasButton(text))
                {
                    output.WriteLine("no button '" + text + "'");
                    break;
                }
                EngineHost.GuiClick(text);
                Step(1);
                break;
            case "type":
                int n = int.Parse(words[1]);
                // The index word is searched for after the command word, and the typed text is
                // everything after it: "type 2 hello world" gives n 2 and "hello world".
                string typed = line.Substring(line.IndexOf(words[1], words[0].Length) + words[1].Length).Trim();
                // This is the n-th (counting from 1) enabled InputField on an active scene object.
                // An n of 0 or less, or one past the count, gives null.
                InputField field = EngineHost.SceneObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<InputField>()).Where(f => f != null && f.enabled).ElementAtOrDefault(n - 1);
                // A scene field is set directly only when no OnGUI field items are showing.
                // Otherwise the text goes to EngineHost.GuiType.
                if (field != null && !EngineHost.GuiLines().Any(item => item.StartsWith("field ")))
                {
                    field.text = typed;
                }
                else
                {
                    EngineHost.GuiType(n, typed);
                }
                Step(1);
                break;
            case "tap-notification":
                if (!UTNotifications.Manager.HostTapNewest())
                {
                    output.WriteLine("no notification shown");
                }
                Step(1);
                break;
            case "quit":
                EngineHost.Quit();
                QuitRequested = true;
                break;
            default:
                // The second word, if any, becomes the handler's argument or the index of the
                // script to call.
                CallHandler(words[0], words.Length > 1 ? words[1] : null);
                break;
        }
    }

    void Drag(float[] p, int frames)
    {
        // The pointer is held down along a straight line for frames + 1 frames. Frames gives at
        // least 1, so the division is never by zero. With 2 frames from (0,0) to (10,0), the x
        // values are 0, 5 and 10.
        for (int i = 0; i <= frames; i++)
        {
            float t = (float)i / frames;
            Vector2 at = new Vector2(p[0] + (p[2] - p[0]) * t, p[1] + (p[3] - p[1]) * t);
            Input.HostSetMouse(at, true);
            Input.HostSetTouches(at);
            Step(1);
        }
        // The pointer is released at the end point and touches are cleared, followed by one more
        // frame.
        Input.HostSetMouse(new Vector2(p[2], p[3]), false);
        Input.HostSetTouches();
        Step(1);
    }

    /// <summary>
    /// Calls a public handler on the active scene scripts, as a tap on the button wired to it would. A handler
    /// without parameter is called on the n-th script that has it (several buttons wired to one handler).
    /// </summary>
    void CallHandler(string name, string argument)
    {
        // Only an integer argument counts as an index; otherwise nth is 1.
        int nth = argument != null && int.TryParse(argument, out int k) ? k : 1;
        foreach (MonoBehaviour script in EngineHost.ActiveBehaviours().Where(b => b.GetType().Assembly != typeof(MonoBehaviour).Assembly))
        {
            // Methods declared in the engine assembly are skipped, so inherited engine methods of
            // the same name never match.
            MethodInfo method = script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && m.DeclaringType.Assembly != typeof(MonoBehaviour).Assembly);
            // For a parameterless handler, nth counts down once per script that has it, and the
            // call goes where it reaches zero. With nth 2, the first match drops it to 1 and is
            // skipped, and the second is called. A one-parameter handler is called on the first
            // script that has it.
            if (method == null || method.GetParameters().Length == 0 && --nth > 0)
            {
                continue;
            }
            // With one parameter and no argument, Argument receives null, and the resulting
            // conversion error is reported by Execute.
            object[] args = method.GetParameters().Select(p => Argument(p.ParameterType, argument)).ToArray();
            try
            {
                method.Invoke(script, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception inside the handler is logged and counts as a call, so no "no
                // handler" line follows.
                Debug.LogException(e.InnerException);
            }
            return;
        }
        // This is reached when no script has the method, or when nth is larger than the number of
        // scripts with a parameterless one.
        output.WriteLine("no handler '" + name + "' in the scene");
    }

    static object Argument(Type type, string argument)
    {
        if (type == typeof(GameObject))
        {
            int id = int.Parse(argument);
            // A GameObject parameter takes an object id: the first scene object with
            // ObjectProperties whose GetId matches, or null.
            return EngineHost.SceneObjects().FirstOrDefault(go => go.GetComponent<ObjectProperties>() != null && go.GetId() == id);
        }
        // Convert.ChangeType uses the current culture here, unlike Number.
        return Convert.ChangeType(argument, type);
    }

    /// <summary>The screen as text: the active objects with their texts and the images and renderers shown, then the OnGUI items.</summary>
    void Show()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("scene " + EngineHost.ActiveScene);
        // The walk starts only from root objects, and ShowObject recurses, so each object prints
        // once under its parent.
        foreach (GameObject go in EngineHost.SceneObjects().Where(o => o.transform.parent == null))
        {
            ShowObject(go, 1, screen);
        }
        foreach (string item in EngineHost.GuiLines())
        {
            // Multi-line OnGUI items are joined with " | " so each item stays on one line.
            screen.AppendLine("  gui " + item.Replace(Environment.NewLine, " | ").Replace("\n", " | "));
        }
        output.Write(screen.ToString());
    }

    static void ShowObject(GameObject go, int depth, StringBuilder screen)
    {
        // An inactive object hides its whole subtree, because its children are not visited.
        if (!go.activeInHierarchy)
        {
            return;
        }
        // Lines are indented two spaces per depth, and roots start at depth 1 under the scene
        // line.
        StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
        Text text = go.GetComponent<Text>();
        if (text != null && text.enabled)
        {
            line.Append(" \"" + text.text + "\"");
        }
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled)
        {
            line.Append(" [image]");
        }
        InputField input = go.GetComponent<InputField>();
        if (input != null && input.enabled)
        {
            line.Append(" field \"" + input.text + "\"");
        }
        RawImage raw = go.GetComponent<RawImage>();
        if (raw != null && raw.enabled)
        {
            line.Append(" [image" + (raw.texture != null ? " " + raw.texture.name : "") + "]");
        }
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null && renderer.enabled)
        {
            line.Append(" [" + renderer.GetType().Name + "]");
        }
        screen.AppendLine(line.ToString());
        foreach (Transform child in go.transform)
        {
            ShowObject(child.gameObject, depth + 1, screen);
        }
    }

    /// <summary>Writes through to the output and, during a command, keeps a copy (log lines may come from other threads).</summary>
    sealed class CaptureWriter : TextWriter
    {
        readonly TextWriter inner;
        /// <summary>
        /// This is null outside a capture, so writes then go only to the inner writer.
        /// </summary>
        StringBuilder captured;

        public CaptureWriter(TextWriter inner) { this.inner = inner; }

        public override Encoding Encoding { get { return inner.Encoding; } }

        /// <summary>
        /// This uses the same lock as Write, so a line from another thread lands either wholly
        /// inside or wholly outside a capture.
        /// </summary>
        public void BeginCapture() { lock (this) captured = new StringBuilder(); }
        public bool Captures(string text) { lock (this) return captured.ToString().Contains(text); }
        public string EndCapture()
        {
            lock (this)
            {
                string text = captured.ToString();
                captured = null;
                return text;
            }
        }

        /// <summary>
        /// Single characters go through Write(string), so they share the lock and the capture.
        /// </summary>
        public override void Write(char value) { Write(value.ToString()); }
        public override void Write(string value)
        {
            lock (this)
            {
                captured?.Append(value);
                inner.Write(value);
            }
        }

        public override void Flush() { inner.Flush(); }
    }
}

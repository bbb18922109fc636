/*
 * Drives the game headlessly from a text script. Start installs the scene and prefab builders on
 * Engine and loads the first scene. Run then passes each line to Execute until quit, end of input
 * or an engine quit request. Each command either sets engine input state or calls UI handlers
 * directly on objects found by FindPath, then advances the engine with Engine.Tick so the effects
 * are processed before the next line. Every executed line is echoed to the output writer, followed
 * by any Host messages and the tree that show prints.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does the engine's part: loads the first scene, runs frames and turns typed commands into input.
    /// Commands, one a line: wait SECONDS, tap, click PATH, drag PATH DX DY, type PATH TEXT, key NAME,
    /// gui LABEL [| FIELD=TEXT ...], show [PATH], quit.
    /// </summary>
    public class GameHost
    {
        private readonly TextWriter output;

        public GameHost(TextWriter output)
        {
            this.output = output;
        }

        public void Start(string firstScene = "Splash")
        {
            // The builders must be installed before DoLoadScene, because loading the first scene
            // goes through them; for each prefab, Scenes.BuildPrefab runs before
            // PrefabWiring.Build.
            Engine.SceneBuilder = Scenes.Build;
            Engine.PrefabBuilder = (path, prefab) => { Scenes.BuildPrefab(path, prefab); PrefabWiring.Build(path, prefab); };
            Engine.DoLoadScene(firstScene);
            Engine.Tick();
        }

        public void Run(TextReader input)
        {
            string line;
            // The quit request is checked before each read, so a line that makes the game quit
            // ends the loop without reading more input.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (!Execute(line)) break;
            }
        }

        /// <summary>Runs one command; false on quit.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped silently and are not echoed.
            if (line.Length == 0 || line.StartsWith("#")) return true;
            // Splitting only at the first space keeps the argument whole: "type Canvas/Name Bob
            // Smith" gives verb "type" and rest "Canvas/Name Bob Smith".
            string[] parts = line.Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            // The echo comes before dispatch, so any Host message a command prints follows the
            // line that caused it; unknown verbs are echoed too.
            output.WriteLine("> " + line);
            switch (verb)
            {
                case "quit":
                    return false;
                case "wait":
                    // Invariant culture makes "0.5" parse the same in every locale; a malformed
                    // number throws out of Execute and so out of Run.
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    // Both flags are set together, so a single tick sees a press and a release.
                    Engine.MouseDown = Engine.MouseUp = true;
                    Engine.Tick();
                    break;
                case "click":
                    Click(rest);
                    break;
                case "drag":
                    Drag(rest);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "key":
                    // Parsing ignores case, so "key escape" names KeyCode.Escape; a name that is
                    // not a KeyCode throws ArgumentException.
                    Engine.KeysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    Engine.Tick();
                    break;
                case "gui":
                    Gui(rest);
                    break;
                case "show":
                    Show(rest);
                    break;
                default:
                    output.WriteLine("Host: unknown command " + verb);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Finds an active object by path: from a root ("Canvas/Panel/Button"), or else from the first
        /// active object anywhere whose name is the path's first part. A part "Name#N" after the first
        /// names the N-th (from 0) active child of that name.
        /// </summary>
        public static GameObject FindPath(string path)
        {
            // Leading and trailing slashes are dropped, so "/Canvas/Panel/" and "Canvas/Panel" are
            // the same path.
            string[] names = path.Trim('/').Split('/');
            // Roots are tried before all other objects; when a candidate's path breaks off, the
            // search goes on with the next object that has the first name.
            foreach (GameObject start in Engine.RootObjects().Concat(Engine.AllObjects()))
            {
                if (start.name != names[0] || !start.activeInHierarchy) continue;
                Transform t = start.transform;
                for (int i = 1; i < names.Length && t != null; i++)
                {
                    // "Name#N" picks the N-th (from 0) active child of that name.
                    string name = names[i];
                    int skip = 0, hash = name.LastIndexOf('#');
                    // The suffix counts only when # is not the first character and the rest parses
                    // as an integer; otherwise the whole part, # included, is the child name and
                    // skip is 0.
                    if (hash > 0 && int.TryParse(name.Substring(hash + 1), out skip)) name = name.Substring(0, hash);
                    Transform next = null;
                    foreach (Transform c in t)
                        if (c.name == name && c.gameObject.activeInHierarchy && skip-- == 0) { next = c; break; }
                    t = next;
                }
                if (t != null) return t.gameObject;
            }
            return null;
        }

        private GameObject Target(string path)
        {
            GameObject go = FindPath(path);
            if (go == null) output.WriteLine("Host: no active object at " + path);
            return go;
        }

        private void Click(string path)
        {
            GameObject go = Target(path);
            if (go != null)
            {
                // Only the first Button counts, and a disabled one swallows the click; the pointer
                // handlers are used only when there is no Button at all.
                Button button = go.GetComponents<Button>().FirstOrDefault();
                if (button != null)
                {
                    if (button.enabled) button.onClick.Invoke();
                }
                else
                {
                    var data = new PointerEventData(EventSystem.current) { position = go.transform.position, clickCount = 1, clickTime = Time.unscaledTime };
                    // Each handler is guarded, so one that throws is logged and the others still
                    // run.
                    foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) Guard(() => h.OnPointerClick(data));
                }
            }
            Engine.Tick();
        }

        private void Drag(string args)
        {
            string[] p = args.Split(' ');
            GameObject go = Target(p[0]);
            if (go != null)
            {
                // Both numbers are required after the path.
                var delta = new Vector2(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
                Vector2 from = go.transform.position;
                // The Vector2 keeps only x and y. For "drag Canvas/Knob 100 0" at (10, 20), OnDrag
                // sees position (110, 20) and delta (100, 0), and OnEndDrag sees the same position
                // with delta zero.
                var data = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
                foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>()) Guard(() => h.OnBeginDrag(data));
                // Ticks separate begin, drag and end so each phase gets its own frame; a found
                // target costs three ticks in all, a missing one a single tick.
                Engine.Tick();
                data.delta = delta;
                data.position = from + delta;
                foreach (IDragHandler h in go.GetComponents<IDragHandler>()) Guard(() => h.OnDrag(data));
                Engine.Tick();
                data.delta = Vector2.zero;
                foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>()) Guard(() => h.OnEndDrag(data));
            }
            Engine.Tick();
        }

        /// <summary>
        /// "LABEL | FIELD=TEXT | TEXT": presses the label (none when empty) and, in the same frame,
        /// types TEXT into the GUI text field drawn after the label FIELD, or into every field.
        /// </summary>
        private static void Gui(string args)
        {
            string[] p = args.Split('|');
            string label = p[0].Trim();
            // An empty label clears any pressed label, so "gui | Name=Bob" only types.
            Engine.PressedGuiLabel = label.Length > 0 ? label : null;
            // "gui OK | Name=Bob | hi" presses OK, stores "Bob" for the field after the label Name
            // and "hi" for every field; with several plain parts the last one wins. Text cannot
            // contain | because the arguments are split on it.
            for (int i = 1; i < p.Length; i++)
            {
                string part = p[i].Trim();
                int eq = part.IndexOf('=');
                if (eq < 0) Engine.TypedGuiText = part;
                else Engine.TypedGuiTexts[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            // Every value is set before this single tick, which is what puts the press and the
            // typing in the same frame.
            Engine.Tick();
        }

        private void Type(string args)
        {
            string[] p = args.Split(new[] { ' ' }, 2);
            GameObject go = Target(p[0]);
            // When there is no object, field stays null and Target has already printed the miss.
            InputField field = go?.GetComponents<InputField>().FirstOrDefault();
            if (go != null && field == null) output.WriteLine("Host: no InputField at " + p[0]);
            if (field != null)
            {
                // A missing text argument clears the field; onEndEdit then gets the new text as if
                // the user had finished editing.
                field.text = p.Length > 1 ? p[1] : "";
                field.onEndEdit.Invoke(field.text);
            }
            Engine.Tick();
        }

        private static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Engine.LogException(e); }
        }

        /// <summary>Prints the active objects under PATH (all roots when empty), with each Text's text and each Image's sprite.</summary>
        public void Show(string path)
        {
            var sb = new StringBuilder();
            if (path.Length == 0)
            {
                foreach (GameObject root in Engine.RootObjects()) Describe(root, 0, sb);
            }
            else
            {
                GameObject go = Target(path);
                if (go != null) Describe(go, 0, sb);
            }
            output.Write(sb.ToString());
        }

        private static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            // Inactive objects and objects whose Canvas is disabled are left out together with
            // their whole subtree.
            if (!go.activeInHierarchy || go.GetComponent("Canvas") is Canvas canvas && !canvas.enabled) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Text t in go.GetComponents<Text>()) sb.Append(" [text: ").Append(t.text).Append(']');
            foreach (Image i in go.GetComponents<Image>())
                sb.Append(" [image: ").Append(i.sprite != null ? i.sprite.name : "none").Append(i.fillAmount < 1f ? " fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "").Append(']');
            sb.AppendLine();
            foreach (Transform c in go.transform) Describe(c.gameObject, depth + 1, sb);
        }
    }
}

// Stand-in for the Unity player's screen and touch screen: prints the active UI under the root
// canvases as an indented tree and takes a user's commands, one a line:
//   click PATH | type PATH TEXT | type keyboard TEXT | toggle PATH | select PATH INDEX |
//   drag PATH FRACTION | wait SECONDS | tap X Y | swipe X Y X2 Y2 | rotate | show | quit
// PATH is an object's path from its scene root, or any end of it; PATH[n] picks the n-th match.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>
        /// The active object at PATH, or null. Any end of a path will do; of several matches the
        /// topmost wins, or "PATH[n]" picks the n-th from the top of the tree (rows of a list).
        /// </summary>
        public static GameObject Find(string path)
        {
            int n = 0;
            if (path.EndsWith("]") && path.Contains("["))
            {
                int at = path.LastIndexOf('[');
                n = int.Parse(path.Substring(at + 1, path.Length - at - 2));
                path = path.Substring(0, at);
            }
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.AllObjects(false))
            {
                string full = PathOf(go.transform);
                if (full == path || full.EndsWith("/" + path)) found.Add(go);
            }
            if (n > 0) return n <= found.Count ? found[n - 1] : null;
            return found.Count > 0 ? found[found.Count - 1] : null;
        }

        static GameObject Need(string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new ArgumentException("no active object " + path);
            return go;
        }

        /// <summary>A tap on the object: pointer down, up and click go to its handlers.</summary>
        public static void Click(GameObject go)
        {
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && (!s.interactable || !s.enabled)) throw new InvalidOperationException(go.name + " is not interactable");
            PointerEventData data = new PointerEventData();
            data.pointerPress = go;
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) if (Live(h)) h.OnPointerDown(data);
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) if (Live(h)) h.OnPointerUp(data);
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) if (Live(h)) h.OnPointerClick(data);
        }

        /// <summary>A disabled component gets no pointer events.</summary>
        static bool Live(object handler)
        {
            Behaviour b = handler as Behaviour;
            return b == null || b.enabled;
        }

        public static void Click(string path) { Click(Need(path)); }

        public static void Type(string path, string text)
        {
            if (path == "keyboard")
            {
                if (TouchScreenKeyboard.Current == null || !TouchScreenKeyboard.Current.active) throw new InvalidOperationException("no keyboard is open");
                TouchScreenKeyboard.Current.Submit(text);
                return;
            }
            InputField field = Need(path).GetComponent<InputField>();
            if (field == null) throw new ArgumentException(path + " is no input field");
            field.Type(text);
        }

        public static void Toggle(string path)
        {
            Toggle t = Need(path).GetComponent<Toggle>();
            if (t == null) throw new ArgumentException(path + " is no toggle");
            t.isOn = !t.isOn;
        }

        /// <summary>A drag on the object to the given fraction of its width, e.g. a slider's seek.</summary>
        public static void Drag(string path, float fraction)
        {
            GameObject go = Need(path);
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && !s.interactable) throw new InvalidOperationException(go.name + " is not interactable");
            Vector3[] c = new Vector3[4];
            ((RectTransform)go.transform).GetWorldCorners(c);
            PointerEventData data = new PointerEventData();
            data.pointerPress = go;
            data.position = new Vector2(c[0].x + (c[2].x - c[0].x) * fraction, (c[0].y + c[2].y) * 0.5f);
            foreach (IInitializePotentialDragHandler h in go.GetComponents<IInitializePotentialDragHandler>()) if (Live(h)) h.OnInitializePotentialDrag(data);
            foreach (IDragHandler h in go.GetComponents<IDragHandler>()) if (Live(h)) h.OnDrag(data);
        }

        /// <summary>
        /// A one-finger swipe: its touches go to Input, and it drags what it starts on as the event
        /// system does: the first object up from the one hit that takes drags (the ScrollRect that
        /// holds a tile, say) gets begin drag, a drag by the swipe's delta and end drag. The finger
        /// rests before it lifts, so nothing is flung on.
        /// </summary>
        public static void Swipe(Vector2 from, Vector2 to)
        {
            Input.Swipe(from, to);
            GameObject hit = Hit(from);
            IDragHandler handler = hit == null ? null : hit.transform.GetComponentInParent<IDragHandler>();
            if (handler == null) return;
            GameObject go = ((Component)handler).gameObject;
            PointerEventData data = new PointerEventData();
            data.position = data.pressPosition = from;
            foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>()) if (Live(h)) h.OnBeginDrag(data);
            data.position = to;
            data.delta = to - from;
            foreach (IDragHandler h in go.GetComponents<IDragHandler>()) if (Live(h)) h.OnDrag(data);
            data.delta = Vector2.zero;
            foreach (IDragHandler h in go.GetComponents<IDragHandler>()) if (Live(h)) h.OnDrag(data);
            foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>()) if (Live(h)) h.OnEndDrag(data);
        }

        /// <summary>
        /// The topmost active object under the root canvases at a screen point that a pointer hits:
        /// one that draws (a Graphic that is a raycast target) or takes pointer events.
        /// </summary>
        static GameObject Hit(Vector2 point)
        {
            GameObject hit = null;
            foreach (GameObject root in Engine.Roots())
            {
                if (!root.activeInHierarchy || root.GetComponent<Canvas>() == null) continue;
                foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
                {
                    if (!((RectTransform)t).rect.Contains(t.InverseTransformPoint(point))) continue;
                    foreach (Component x in t.gameObject.components)
                        if (Live(x) && (x is IEventSystemHandler || (x is Graphic && ((Graphic)x).raycastTarget))) hit = t.gameObject;
                }
            }
            return hit;
        }

        public static void Select(string path, int index)
        {
            Dropdown d = Need(path).GetComponent<Dropdown>();
            if (d == null) throw new ArgumentException(path + " is no dropdown");
            d.value = index;
        }

        /// <summary>The active UI under the root canvases, one object a line.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots())
                if (root.activeInHierarchy && root.GetComponent<Canvas>() != null) Print(root, 0, sb);
            return sb.ToString();
        }

        static void Print(GameObject go, int depth, StringBuilder sb)
        {
            List<string> parts = new List<string>();
            foreach (Component c in go.components)
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled) continue;
                if (c is InputField) parts.Add("[input \"" + ((InputField)c).text + "\"]");
                else if (c is Toggle) parts.Add(((Toggle)c).isOn ? "[x]" : "[ ]");
                else if (c is Dropdown) parts.Add("[select " + ((Dropdown)c).value + "/" + ((Dropdown)c).options.Count + "]");
                else if (c is Slider) parts.Add("[slider " + ((Slider)c).value + "]");
                else if (c is Image && ((Image)c).sprite != null && ((Image)c).sprite.placeholder) parts.Add("<" + ((Image)c).sprite.name + ">");
                else if (c is Button) parts.Add(((Button)c).interactable ? "[button]" : "[button off]");
                else if (c is Text && ((Text)c).text.Length > 0 && go.transform.GetComponentInParent<InputField>() == null)
                    parts.Add("\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
            }
            bool view = false;
            foreach (Component c in go.components) view |= c is MonoBehaviour && c.GetType().Assembly != typeof(Player).Assembly;
            if (parts.Count > 0 || view || depth == 0)
            {
                sb.Append(new string(' ', depth * 2)).Append(go.name);
                if (parts.Count > 0) sb.Append(' ').Append(string.Join(" ", parts));
                sb.Append('\n');
                depth++;
            }
            foreach (Transform child in go.transform.children)
                if (child.gameObject.activeSelf && !child.destroyed) Print(child.gameObject, depth, sb);
        }

        /// <summary>Runs one command line on the main loop; returns what to print.</summary>
        public static string Execute(string line)
        {
            string[] w = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return string.Empty;
            try
            {
                switch (w[0])
                {
                    case "click": Click(w[1]); break;
                    case "type": Type(w[1], w.Length > 2 ? w[2] : string.Empty); break;
                    case "toggle": Toggle(w[1]); break;
                    case "select": Select(w[1], int.Parse(w[2])); break;
                    case "drag": Drag(w[1], float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "tap":
                        string[] xy = (w[1] + " " + (w.Length > 2 ? w[2] : "0")).Split(' ');
                        Input.Tap(float.Parse(xy[0]), float.Parse(xy[1]));
                        break;
                    case "swipe":
                        float[] s = Array.ConvertAll((w[1] + " " + w[2]).Split(' '), float.Parse);
                        Swipe(new Vector2(s[0], s[1]), new Vector2(s[2], s[3]));
                        break;
                    case "rotate": Screen.Rotate(); break;
                    case "show": break;
                    case "quit": Application.Quit(); return string.Empty;
                    default: return "unknown command: " + w[0] + "\n";
                }
            }
            catch (Exception ex)
            {
                return "! " + ex.Message + "\n";
            }
            return string.Empty;
        }

        /// <summary>
        /// The console player: reads commands from input on its own thread and runs the loop in
        /// real time until quit (or the end of a piped script).
        /// </summary>
        public static void RunConsole(TextReader input, TextWriter output)
        {
            Thread reader = new Thread(() =>
            {
                Thread.Sleep(1000);
                Engine.Post(() => output.Write(Show()));
                string line;
                while ((line = input.ReadLine()) != null && !Engine.Quit)
                {
                    string cmd = line.Trim();
                    if (cmd.Length == 0 || cmd.StartsWith("#")) continue;
                    output.WriteLine("> " + cmd);
                    if (cmd.StartsWith("wait"))
                    {
                        float s;
                        float.TryParse(cmd.Substring(4).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s);
                        Thread.Sleep((int)(s * 1000));
                    }
                    using (ManualResetEventSlim done = new ManualResetEventSlim())
                    {
                        Engine.Post(() =>
                        {
                            string said = cmd.StartsWith("wait") ? string.Empty : Execute(cmd);
                            output.Write(said);
                            done.Set();
                        });
                        done.Wait();
                    }
                    // The frame after a command shows its effect.
                    Thread.Sleep(200);
                    using (ManualResetEventSlim shown = new ManualResetEventSlim())
                    {
                        Engine.Post(() => { output.Write(Show()); output.Flush(); shown.Set(); });
                        shown.Wait();
                    }
                }
                Engine.Post(() => Application.Quit());
            });
            reader.IsBackground = true;
            reader.Start();
            Engine.RunRealtime();
        }
    }
}

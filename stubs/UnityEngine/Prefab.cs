// Stand-in for the Unity engine (headless): Resources.Load of prefab JSON files
// (src/Resources/**/NAME.json), the serialized-field rules, auto-wiring and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// Without a type this loads a GameObject prefab, while Unity's untyped Load returns an
        /// asset of any type found at the path.
        /// </summary>
        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            Object found;
            if (cache.TryGetValue(key, out found)) return found;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // Only JSON files under dataPath's Resources folder are found; Unity searches
                // every folder named Resources in the project.
                string file = Path.Combine(Application.dataPath, "Resources", path + ".json");
                if (!File.Exists(file))
                {
                    Debug.LogError("Resources.Load: no prefab " + path);
                    return null;
                }
                GameObject go = Prefab.Load(file, Path.GetFileName(path));
                found = type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
            }
            else if (type == typeof(Sprite)) found = Sprite.Blank(Path.GetFileName(path));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) found = Sprite.Blank(Path.GetFileName(path)).texture;
            else if (type == typeof(AudioClip)) found = AudioClip.Blank(Path.GetFileName(path), 1f);
            // Sprites, textures and clips come back blank and named after the path, with no image
            // or sound file read; any other non-prefab type gives null, and that null is cached
            // too, where Unity would return the asset at the path.
            cache[key] = found;
            return found;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Returns an operation that is already done, without unloading anything; Unity frees
            // unreferenced assets in the background.
            AsyncOperation op = new AsyncOperation();
            op.isDone = true;
            return op;
        }

        /// <summary>Drops loaded prefabs so that edited files load again (tests).</summary>
        public static void ClearCache() { cache.Clear(); }
    }

    /// <summary>
    /// A prefab file is a JSON object for its root GameObject:
    /// {"name", "active", "rect", "components": [{"type", "enabled", "fields"}], "children": [...]}.
    /// Field values: numbers, strings, booleans, arrays, objects for serializable classes and
    /// for an Animation's clips ({"name", "path", "active"}: see AnimationClip), "#path" for an object or component inside the prefab ("#" is the root), "@Res/Path" for
    /// another prefab, and for UnityEvents a list of {"target": "#path", "method", "arg"}.
    /// A serialized Component or GameObject field left unset gets a new child named after the
    /// field holding a component of the field's type (auto-wiring).
    /// </summary>
    public static class Prefab
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            Type t;
            if (typeCache.TryGetValue(name, out t)) return t;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(name);
                if (t == null)
                {
                    foreach (string ns in new string[] { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems." })
                        if ((t = asm.GetType(ns + name)) != null) break;
                }
                if (t != null) break;
            }
            if (t == null) throw new ArgumentException("Prefab: unknown type " + name);
            typeCache[name] = t;
            return t;
        }

        internal static Type ConcreteType(Type t)
        {
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            return t;
        }

        internal static Component Construct(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            InitSerialized(c, type);
            return c;
        }

        /// <summary>Serialized fields of serializable class types are never null, as in Unity.</summary>
        static void InitSerialized(object target, Type type)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(target, string.Empty);
                else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (IsList(ft) || (IsSerializableClass(ft) && ft.GetConstructor(Type.EmptyTypes) != null))
                    f.SetValue(target, Activator.CreateInstance(ft));
            }
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(string)
                && (t.IsSerializable || typeof(UnityEventBase).IsAssignableFrom(t));
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list;
            if (fieldCache.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        /// <summary>
        /// Fields a prefab file sets (null included), which auto-wiring leaves alone; kept per
        /// component, so a nested prefab loaded midway does not disturb its parent's.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>> explicitFields =
            new System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>>();

        static FieldInfo FindField(Type type, string name)
        {
            foreach (FieldInfo f in SerializedFields(type)) if (f.Name == name) return f;
            string m = "m_" + char.ToUpperInvariant(name[0]) + name.Substring(1);
            foreach (FieldInfo f in SerializedFields(type)) if (f.Name == m) return f;
            return null;
        }

        /// <summary>Sets a serialized field as the editor's inspector does (a host building its scenes).</summary>
        public static void SetField(Object target, string field, object value)
        {
            FieldInfo f = FindField(target.GetType(), field);
            if (f == null) throw new ArgumentException(target.GetType().Name + " has no serialized field " + field);
            f.SetValue(target, value);
        }

        // ---- loading ----

        internal static GameObject Load(string file, string name)
        {
            return Parse(File.ReadAllText(file), name);
        }

        /// <summary>A prefab from JSON text, as Resources.Load makes it from a file.</summary>
        public static GameObject Parse(string json, string name)
        {
            JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            GameObject root = Build(doc.RootElement, name, null);
            List<Action> fill = new List<Action>();
            Fill(doc.RootElement, root, root, fill);
            foreach (Action a in fill) a();
            Wire(root, new List<Type>());
            return root;
        }

        static GameObject Build(JsonElement e, string name, Transform parent)
        {
            JsonElement v;
            if (e.TryGetProperty("name", out v)) name = v.GetString();
            GameObject go;
            // A child may be another prefab, copied in whole (a nested prefab).
            if (e.TryGetProperty("prefab", out v))
            {
                go = CopyAsset(Resources.Load<GameObject>(v.GetString()));
                go.name = name;
            }
            else go = new GameObject(name, true);
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.children.Add(go.transform);
            }
            if (e.TryGetProperty("active", out v)) go.m_Active = v.GetBoolean();
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    Type t = FindType(ce.GetProperty("type").GetString());
                    Component c = AddDormant(go, t);
                    JsonElement en;
                    if (ce.TryGetProperty("enabled", out en) && c is Behaviour) ((Behaviour)c).SetEnabledSilently(en.GetBoolean());
                }
            }
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement ch in v.EnumerateArray()) Build(ch, "GameObject", go.transform);
            return go;
        }

        internal static Component AddDormant(GameObject go, Type t)
        {
            if (t == typeof(RectTransform) || t == typeof(Transform)) return go.transform;
            Component existing = go.GetComponent(t);
            // A second component of the exact same type reuses the first, so an object here holds
            // one of each type; Unity allows several unless the type forbids it.
            if (existing != null && existing.GetType() == t) return existing;
            foreach (RequireComponent req in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && go.GetComponent(r) == null) AddDormant(go, ConcreteType(r));
            Component c = Construct(t);
            go.AddComponentDormant(c);
            return c;
        }

        static void Fill(JsonElement e, GameObject go, GameObject root, List<Action> fill)
        {
            JsonElement v;
            if (e.TryGetProperty("rect", out v))
            {
                JsonElement rectJson = v;
                fill.Add(() => SetFields(go.transform, typeof(RectTransform), rectJson, root, true));
            }
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    JsonElement fields;
                    if (!ce.TryGetProperty("fields", out fields)) continue;
                    Component c = go.GetComponent(FindType(ce.GetProperty("type").GetString()));
                    fill.Add(() => SetFields(c, c.GetType(), fields, root, false));
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                // Listed children follow those a nested prefab brought with it.
                int i = go.transform.children.Count - v.GetArrayLength();
                foreach (JsonElement ch in v.EnumerateArray()) Fill(ch, go.transform.children[i++].gameObject, root, fill);
            }
        }

        static void SetFields(object target, Type type, JsonElement fields, GameObject root, bool properties)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = properties ? null : FindField(type, p.Name);
                if (f != null)
                {
                    explicitFields.GetOrCreateValue(target).Add(f.Name);
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                    {
                        UnityEventBase ev = (UnityEventBase)f.GetValue(target);
                        if (ev == null) f.SetValue(target, ev = (UnityEventBase)Activator.CreateInstance(f.FieldType));
                        AddListeners(ev, p.Value, root);
                    }
                    else f.SetValue(target, Convert(p.Value, f.FieldType, root));
                    continue;
                }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop == null) throw new ArgumentException("Prefab: " + type.Name + " has no field " + p.Name);
                if (typeof(UnityEventBase).IsAssignableFrom(prop.PropertyType))
                    AddListeners((UnityEventBase)prop.GetValue(target), p.Value, root);
                else prop.SetValue(target, Convert(p.Value, prop.PropertyType, root));
            }
        }

        static void AddListeners(UnityEventBase ev, JsonElement list, GameObject root)
        {
            foreach (JsonElement l in list.EnumerateArray())
            {
                JsonElement t, a;
                string path = l.TryGetProperty("target", out t) ? t.GetString() : "#";
                GameObject target = ResolvePath(root, path);
                PersistentCall call = new PersistentCall();
                call.target = target;
                call.method = l.GetProperty("method").GetString();
                if (l.TryGetProperty("arg", out a))
                {
                    call.hasArgument = true;
                    call.argument = a.ValueKind == JsonValueKind.String && a.GetString().StartsWith("#")
                        ? ResolvePath(root, a.GetString())
                        : Plain(a);
                }
                ev.persistentCalls.Add(call);
            }
        }

        static object Plain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    int i;
                    if (e.TryGetInt32(out i)) return i;
                    return e.GetSingle();
                default: return null;
            }
        }

        static GameObject ResolvePath(GameObject root, string path)
        {
            string rel = path.TrimStart('#').Trim('/');
            if (rel.Length == 0 || rel == ".") return root;
            Transform t = root.transform.Find(rel);
            if (t == null) throw new ArgumentException("Prefab: no child " + path + " in " + root.name);
            return t.gameObject;
        }

        static object Convert(JsonElement e, Type t, GameObject root)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (e.ValueKind == JsonValueKind.String)
            {
                string s = e.GetString();
                if (s.StartsWith("#") && (typeof(Object).IsAssignableFrom(t)))
                {
                    GameObject go = ResolvePath(root, s);
                    if (t == typeof(GameObject)) return go;
                    Component c = go.GetComponent(t);
                    return c ?? AddDormant(go, ConcreteType(t));
                }
                if (s.StartsWith("@") && typeof(Object).IsAssignableFrom(t)) return Resources.Load(s.Substring(1), t);
                if (t.IsEnum) return Enum.Parse(t, s);
                if (t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Texture) || t == typeof(AudioClip)) return Resources.Load(s, t);
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.Number)
            {
                if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
                return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetBoolean();
            if (e.ValueKind == JsonValueKind.Array)
            {
                if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Rect) || t == typeof(Vector4))
                {
                    List<float> n = new List<float>();
                    foreach (JsonElement x in e.EnumerateArray()) n.Add(x.GetSingle());
                    while (n.Count < 4) n.Add(t == typeof(Color) ? 1f : 0f);
                    if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
                    if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                    if (t == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
                    if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
                    return new Color(n[0], n[1], n[2], n[3]);
                }
                Type elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, elem, root));
                if (!t.IsArray) return list;
                Array arr = Array.CreateInstance(elem, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                object o = Activator.CreateInstance(t, true);
                InitSerialized(o, t);
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    FieldInfo f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    PropertyInfo prop = f == null ? t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) : null;
                    if (f == null && prop == null) throw new ArgumentException("Prefab: " + t.Name + " has no field " + p.Name);
                    if (f != null) f.SetValue(o, Convert(p.Value, f.FieldType, root));
                    else prop.SetValue(o, Convert(p.Value, prop.PropertyType, root));
                }
                return o;
            }
            return null;
        }

        static readonly string[] EngineParts = { "m_Placeholder", "m_TextComponent", "m_CaptionText", "m_Content" };

        /// <summary>Gives every unset Component or GameObject field a child of its own (see above).</summary>
        public static void Wire(GameObject go, List<Type> path)
        {
            int pushed = 0;
            foreach (Component c in go.components.ToArray())
            {
                if (c is Transform) continue;
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type ft = f.FieldType;
                    HashSet<string> set;
                    if (f.GetValue(c) as Object != null || (explicitFields.TryGetValue(c, out set) && set.Contains(f.Name))) continue;
                    // Of the engine's own UI fields only the parts a script reaches are made.
                    if (f.DeclaringType.Assembly == typeof(Prefab).Assembly && Array.IndexOf(EngineParts, f.Name) < 0) continue;
                    // An unset sprite, texture or clip field gets a blank asset named after the
                    // field, where Unity would leave it null.
                    if (ft == typeof(Sprite) || ft == typeof(Texture2D) || ft == typeof(AudioClip))
                    {
                        f.SetValue(c, Resources.Load(f.Name, ft));
                        continue;
                    }
                    if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    Type ct = f.Name == "m_Placeholder" ? typeof(UI.Text) : ConcreteType(ft);
                    if (ct.IsAbstract || ct == typeof(Camera) || path.Contains(ct)) continue;
                    Transform existing = go.transform.Find(f.Name);
                    GameObject child = existing != null ? existing.gameObject : new GameObject(f.Name, go.isAsset);
                    if (existing == null)
                    {
                        child.transform.m_Parent = go.transform;
                        go.transform.children.Add(child.transform);
                        path.Add(c.GetType());
                        pushed++;
                    }
                    if (ft == typeof(GameObject)) f.SetValue(c, child);
                    else f.SetValue(c, ct == typeof(Transform) || ct == typeof(RectTransform) ? child.transform : (child.GetComponent(ct) ?? AddDormant(child, ct)));
                }
            }
            foreach (Transform ch in go.transform.children.ToArray()) Wire(ch.gameObject, path);
            path.RemoveRange(path.Count - pushed, pushed);
        }

        // ---- Instantiate ----

        internal static void SetAsset(GameObject go, bool asset)
        {
            go.isAsset = asset;
            foreach (Transform t in go.transform.children) SetAsset(t.gameObject, asset);
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject copy = CopyAsset(source);
            copy.name = source.name + "(Clone)";
            Prefab.SetAsset(copy, false);
            if (parent != null)
            {
                copy.transform.m_Parent = parent;
                parent.children.Add(copy.transform);
            }
            else Engine.AddRoot(copy);
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return copy;
        }

        /// <summary>A dormant deep copy: serialized fields re-pointed into the copy, nothing awake.</summary>
        static GameObject CopyAsset(GameObject source)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from == null || from is Transform) continue;
                Component to = (Component)pair.Value;
                foreach (FieldInfo f in SerializedFields(from.GetType()))
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.m_Active = source.m_Active;
            copy.tag = source.tag;
            map[source] = copy;
            RectTransform s = (RectTransform)source.transform, c = (RectTransform)copy.transform;
            c.anchorMin = s.anchorMin; c.anchorMax = s.anchorMax; c.pivot = s.pivot; c.sizeDelta = s.sizeDelta;
            c.anchoredPosition3D = s.anchoredPosition3D; c.m_LocalRotation = s.m_LocalRotation; c.m_LocalScale = s.m_LocalScale;
            map[s] = c;
            foreach (Component comp in source.components)
            {
                if (comp is Transform || comp.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(comp.GetType(), true);
                Behaviour b = comp as Behaviour;
                if (b != null) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                copy.AddComponentDormant(cc);
                map[comp] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return value;
            UnityEventBase ev = value as UnityEventBase;
            if (ev != null)
            {
                UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(t);
                foreach (PersistentCall call in ev.persistentCalls)
                {
                    PersistentCall c = new PersistentCall();
                    c.target = (Object)CopyValue(call.target, typeof(Object), map);
                    c.method = call.method;
                    c.hasArgument = call.hasArgument;
                    c.argument = CopyValue(call.argument, typeof(object), map);
                    copy.persistentCalls.Add(c);
                }
                return copy;
            }
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map), i);
                return arr;
            }
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)value) list.Add(CopyValue(o, t.GetGenericArguments()[0], map));
                return list;
            }
            if (t.IsSerializable && t.IsClass)
            {
                object copy = Activator.CreateInstance(t, true);
                // Every instance field of a nested serializable class is copied, private or
                // [NonSerialized] ones included; Unity's Instantiate carries over only serialized
                // fields.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map));
                return copy;
            }
            // Any other reference, such as a public field of a class without [Serializable], is
            // shared by original and copy; Unity does not serialize such a field and so does not
            // carry it over.
            return value;
        }
    }
}

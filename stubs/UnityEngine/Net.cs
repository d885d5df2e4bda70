// Stand-in for the Unity engine (headless): WWW over HttpClient with the hosts setting, Ping,
// the Java bridge (AndroidJavaClass/AndroidJavaObject routed to C# stand-ins registered by Java
// class name) and the touch screen keyboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The hosts setting: a plain text file like /etc/hosts, "ADDRESS[:PORT] NAME[:PORT]" a line.
    /// A request to a named host (and port, when given) goes to that address instead. The file is
    /// named by GAME_HOSTS or set by the host program.
    /// </summary>
    public static class Hosts
    {
        static readonly Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static Hosts()
        {
            string file = Environment.GetEnvironmentVariable("GAME_HOSTS");
            if (file != null && File.Exists(file)) Load(file);
        }

        public static void Load(string file)
        {
            map.Clear();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Split('#')[0].Trim();
                string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 1; i < parts.Length; i++) map[parts[i]] = parts[0];
            }
        }

        public static void Set(string name, string address) { map[name] = address; }
        public static void Clear() { map.Clear(); }

        static readonly HashSet<string> targets = new HashSet<string>();

        /// <summary>An address that a named host was sent to.</summary>
        internal static bool IsTarget(string authority) { lock (targets) return targets.Contains(authority); }

        public static string Resolve(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile) return url;
            string to;
            if (!map.TryGetValue(uri.Host + ":" + uri.Port, out to) && !map.TryGetValue(uri.Host, out to)) return url;
            UriBuilder b = new UriBuilder(uri);
            string[] hp = to.Split(':');
            b.Host = hp[0];
            if (hp.Length > 1) b.Port = int.Parse(hp[1]);
            lock (targets) targets.Add(b.Uri.Authority);
            return b.Uri.ToString();
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            // Only a name from the hosts setting is let through with the stand-in's own certificate.
            ServerCertificateCustomValidationCallback = (req, cert, chain, errors) =>
                errors == SslPolicyErrors.None || Hosts.IsTarget(req.RequestUri.Authority)
        }) { Timeout = TimeSpan.FromSeconds(30) };

        volatile bool done;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? m_Error : null; } }
        public byte[] bytes { get { return done ? m_Bytes : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }
        /// <summary>
        /// Unity reports real download progress; this stub answers a fixed 0.5 until the request
        /// ends, then 1.
        /// </summary>
        public float progress { get { return done ? 1f : 0.5f; } }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    m_Bytes = File.ReadAllBytes(uri.LocalPath);
                    return;
                }
                // Unlike Unity's WWW, which requests the URL as given, the host is swapped for the
                // address from the hosts setting when one is listed, while url still returns the
                // address passed in.
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Hosts.Resolve(address));
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                HttpResponseMessage resp = await client.SendAsync(req);
                m_Bytes = await resp.Content.ReadAsByteArrayAsync();
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception ex)
            {
                m_Error = ex.GetBaseException().Message;
            }
            finally
            {
                done = true;
            }
        }

        /// <summary>
        /// Empty here, so the request runs on to its end; Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>ICMP ping through the system, answered on a worker thread.</summary>
    public sealed class Ping
    {
        readonly System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
        volatile bool done;
        int m_Time = -1;

        public Ping(string address)
        {
            Task.Run(() =>
            {
                try
                {
                    System.Net.NetworkInformation.PingReply reply = ping.Send(address, 1000);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) m_Time = (int)reply.RoundtripTime;
                }
                catch (Exception) { m_Time = -1; }
                done = true;
            });
        }

        public bool isDone { get { return done; } }
        public int time { get { return m_Time; } }
        public void DestroyPing() { }
    }

    /// <summary>
    /// Java classes reached through AndroidJavaClass are C# objects registered by class name; a
    /// call runs the public method of the same name. Unknown classes and methods log and answer
    /// the default value.
    /// </summary>
    public static class AndroidJava
    {
        static readonly Dictionary<string, object> classes = new Dictionary<string, object>();

        public static void Register(string className, object implementation) { classes[className] = implementation; }
        public static T Get<T>(string className) { object o; return classes.TryGetValue(className, out o) ? (T)o : default(T); }
        public static void Clear() { classes.Clear(); }

        internal static object Invoke(string className, object target, string method, object[] args)
        {
            object impl = target;
            if (impl == null && !classes.TryGetValue(className, out impl) && (impl = Discover(className)) == null)
            {
                Debug.Log("AndroidJava: no stand-in for " + className + "." + method);
                return null;
            }
            foreach (MethodInfo m in impl.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                if (m.Name != method || m.GetParameters().Length != args.Length) continue;
                try { return m.Invoke(m.IsStatic ? null : impl, args); }
                catch (TargetInvocationException ex) { throw ex.InnerException; }
            }
            Debug.Log("AndroidJava: " + className + " has no " + method + "/" + args.Length);
            return null;
        }

        /// <summary>A stand-in class marked [JavaClass(name)] in any loaded assembly serves that Java class.</summary>
        static object Discover(string className)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException) { continue; }
                foreach (Type t in types)
                {
                    foreach (JavaClassAttribute a in t.GetCustomAttributes(typeof(JavaClassAttribute), false))
                    {
                        if (a.Name != className) continue;
                        object impl = Activator.CreateInstance(t);
                        classes[className] = impl;
                        return impl;
                    }
                }
            }
            return null;
        }

        /// <summary>UnitySendMessage: the named object's method runs on the main loop.</summary>
        public static void UnitySendMessage(string objectName, string method, string message)
        {
            Engine.Post(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go != null) go.SendMessage(method, message, SendMessageOptions.DontRequireReceiver);
                else Debug.LogWarning("UnitySendMessage: no object " + objectName);
            });
        }
    }

    /// <summary>Marks a C# stand-in for the Java class of that name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        internal object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        internal AndroidJavaObject(string className, object instance)
        {
            this.className = className;
            this.instance = instance;
        }

        public void Call(string methodName, params object[] args) { AndroidJava.Invoke(className, instance, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Cast<T>(AndroidJava.Invoke(className, instance, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { AndroidJava.Invoke(className, null, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Cast<T>(AndroidJava.Invoke(className, null, methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName, (object)fieldName);
            return Cast<T>(AndroidJava.Invoke(className, null, "get_" + fieldName, new object[0]));
        }

        /// <summary>
        /// Unity reads the instance field of this object; this stub reads it as a static field of
        /// the class instead.
        /// </summary>
        public T Get<T>(string fieldName) { return GetStatic<T>(fieldName); }

        static T Cast<T>(object o)
        {
            if (o == null) return default(T);
            if (o is T) return (T)o;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(o.GetType().Name, o);
            return (T)Convert.ChangeType(o, typeof(T));
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    /// <summary>The on-screen keyboard: the player's `type` command fills the open one and closes it.</summary>
    public class TouchScreenKeyboard
    {
        public static bool hideInput;
        public static TouchScreenKeyboard Current { get; private set; }

        public string text;
        public bool active;
        public bool done;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            // Unity shows the system keyboard and honours these options; this stub ignores every
            // argument but the text and only records the new keyboard as Current.
            Current = new TouchScreenKeyboard { text = text, active = true };
            return Current;
        }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, true, false, false, false); }

        /// <summary>What the user types and confirms.</summary>
        public void Submit(string value)
        {
            text = value;
            done = true;
            active = false;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Holds the namespace that a script imports; nothing of it is used.</summary>
    internal static class NetworkingNamespace { }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine for each test: no objects, the clock at zero, a portrait 1080x1920 screen.
/// </summary>
public static class Stage
{
    public static void Fresh()
    {
        Engine.Reset();
        Resources.ClearCache();
        Prune();
        // What the program keeps in statics starts over, as in a new process.
        NorvelinAccount.data = new NorvelinAccount.Account();
        Shop.showHideID = false;
        RegWords.words = new List<string>();
        typeof(Shop).GetField("lastShop", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0L);
    }

    /// <summary>
    /// The program's static events outlive a test's objects: handlers of destroyed objects go, as
    /// they would with the process that ran them.
    /// </summary>
    static void Prune()
    {
        List<FieldInfo> fields = new List<FieldInfo>();
        foreach (Type t in typeof(UIView).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition) continue;
            fields.AddRange(t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(ResponsePack<>))
                fields.Add(t.BaseType.GetField("callBack", BindingFlags.Static | BindingFlags.NonPublic));
        }
        foreach (FieldInfo f in fields)
        {
            Delegate d = f.GetValue(null) as Delegate;
            if (d == null) continue;
            Delegate kept = null;
            foreach (Delegate h in d.GetInvocationList())
            {
                UnityEngine.Object o = h.Target as UnityEngine.Object;
                if ((object)o == null || o != null) kept = Delegate.Combine(kept, h);
            }
            f.SetValue(null, kept);
        }
    }

    /// <summary>Points the server list at this machine's port and loads it.</summary>
    public static void Servers(int tcpPort, int httpPort, string method)
    {
        ServerList(tcpPort, httpPort, method);
        bool loaded = false;
        global::ServerList.getInstance().Load(() => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded));
    }

    /// <summary>A fresh folder of this machine's for the test's files.</summary>
    public static string Folder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "clawgame-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A changed copy of the server stand-in's seed, for ServerSettings.seed.</summary>
    public static string Seed(Action<JsonObject> change)
    {
        JsonObject seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
        change(seed);
        string file = Path.Combine(Folder(), "seed.json");
        File.WriteAllText(file, seed.ToJsonString());
        return file;
    }

    /// <summary>Writes the server list the program reads, pointing at this machine's ports, beside the city names.</summary>
    public static void ServerList(int tcpPort, int httpPort, string method)
    {
        string dir = Folder();
        File.WriteAllText(Path.Combine(dir, "serverlist"), "[{\"enable\": true, \"name\": \"test\", \"host\": \"127.0.0.1\", \"port\": " + tcpPort
            + ", \"protocol\": \"http\", \"domain\": \"127.0.0.1:" + httpPort + "\", \"method\": \"" + method
            + "\", \"notifyUrl\": \"http://127.0.0.1:" + httpPort + "/notify.php\", \"readUrl\": \"http://127.0.0.1:" + httpPort + "/readpush.php\"}]");
        File.Copy(Path.Combine(Application.dataPath, "StreamingAssets", "citynames"), Path.Combine(dir, "citynames"));
        Application.streamingAssetsPath = dir;
    }

    /// <summary>A root canvas as scene "Start" holds one, with the given scale.</summary>
    public static GameObject Canvas(float scale)
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<UICanvas>();
        canvas.GetComponent<Canvas>().scaleFactor = scale;
        return canvas;
    }
}

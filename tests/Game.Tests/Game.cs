using System;
using System.IO;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The program as the README starts it, in-process: the server stand-in on free loopback ports,
/// the example's scenes, and the player's commands.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly GameServer Server;

    /// <param name="sdkCache">What the account SDK remembers from an earlier run (sdk.cache).</param>
    /// <param name="folder">The persistent folder of an earlier run, to start again with its files.</param>
    public Game(Action<GameServer> setup = null, bool badHttpPort = false, string sdkCache = null, string folder = null)
    {
        Stage.Fresh();
        Application.persistentDataPath = folder ?? Stage.Folder();
        if (sdkCache != null)
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "sdk.cache"), sdkCache);
        Server = new GameServer(new ServerSettings { httpPort = 0, tcpPort = 0, sdkPort = 0, seed = Path.Combine(AppContext.BaseDirectory, "seed.json") });
        if (setup != null) setup(Server);
        Server.Start();
        Stage.ServerList(Server.TcpPort, badHttpPort ? 1 : Server.HttpPort, "POST");
        Hosts.Set("account.service.example:4000", "127.0.0.1:" + Server.SdkPort);
        Scenes.Register();
        Scenes.Boot();
        Assert.True(Wait("U_Login"));
    }

    /// <summary>Steps the loop until the object is active, giving real time to I/O.</summary>
    public bool Wait(string path, float seconds = 15f)
    {
        return Engine.RunUntil(() => Player.Find(path) != null, seconds);
    }

    public void Click(string path)
    {
        Assert.True(Wait(path), "no " + path + " in\n" + Player.Show());
        Player.Click(path);
        Engine.Step(0.05f);
    }

    public void Type(string path, string text)
    {
        Assert.True(Wait(path), "no " + path + " in\n" + Player.Show());
        Player.Type(path, text);
    }

    public string Text(string path)
    {
        Assert.True(Wait(path), "no " + path + " in\n" + Player.Show());
        return Player.Find(path).GetComponent<Text>().text;
    }

    /// <summary>Opens the lobby's info menu, unless it is open, and clicks one of its buttons.</summary>
    public void InfoMenu(string button)
    {
        if (Player.Find("U_Shop/Info") == null) Click("U_Shop/Buttons/info");
        Click("U_Shop/Info/" + button);
    }

    /// <summary>Logs on with the seeded phone account and waits for the lobby.</summary>
    public void LogOn()
    {
        Click("entry/norvelinEntry");
        Type("login/mobilePhone", "13800000000");
        Type("login/passwd", "123456");
        Click("login/logon");
        Assert.True(Wait("U_Shop", 30f), Player.Show());
    }

    public void Dispose()
    {
        NetworkManager.getInstance().Close();
        Server.Stop();
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game's two scenes hold, built as the host does: the boot scene's persistent
/// singletons with their inspector values, and scene "Start", the root canvas with UIRoot.
/// </summary>
public static class Scenes
{
    /// <summary>The account SDK's key, which the server stand-in shares.</summary>
    public const string SdkKey = "clawgame-sdk-key-2026";

    public static void Register()
    {
        Engine.RegisterScene("Start", Start);
    }

    /// <summary>Builds the boot scene; its AccountManager loads "Start" at the end of the frame.</summary>
    public static void Boot()
    {
        GameObject boot = new GameObject("Managers");
        GameManager game = boot.AddComponent<GameManager>();
        Prefab.SetField(game, "gameId", 1001);
        Prefab.SetField(game, "wxAppId", "wx0000000000000001");
        Prefab.SetField(game, "wxAppSecret", "appsecret");
        Prefab.SetField(game, "countdownTime", 3);
        Prefab.SetField(game, "gameTime", 30);

        GameObject sdkObject = new GameObject("NorvelinSDK");
        NorvelinSDK sdk = sdkObject.AddComponent<NorvelinSDK>();
        Prefab.SetField(sdk, "domain", "https://account.service.example:4000");
        Prefab.SetField(sdk, "key", SdkKey);
        Prefab.SetField(sdk, "thumbnail", Sprite.Blank("thumbnail").texture);

        AudioManager audio = boot.AddComponent<AudioManager>();
        Prefab.SetField(audio, "play", AudioClip.Blank("play", 60f));
        Prefab.SetField(audio, "bgm", new List<AudioClip> { AudioClip.Blank("lobby1", 90f), AudioClip.Blank("lobby2", 120f) });
        Prefab.SetField(audio, "win", AudioClip.Blank("win", 8f));

        foreach (Type t in new Type[] {
            typeof(PrefabsManager), typeof(ServerList), typeof(HttpRequest), typeof(TcpRequest), typeof(TcpResponse),
            typeof(NetworkManager), typeof(FileManager), typeof(ScreenMonitor), typeof(TimeManager), typeof(EventManager),
            typeof(NotificationServices), typeof(NotifyManager), typeof(ItemManager), typeof(ShopManager),
            typeof(MixDataManager), typeof(PayItemManager), typeof(CardManager), typeof(AccumulateManager),
            typeof(AddressManager), typeof(CartManager), typeof(OrderManager), typeof(CheckinManager),
            typeof(RankManager), typeof(LotteryManager), typeof(MailManager), typeof(DrawBonusManager),
            typeof(CatchLogManager), typeof(WebVideoManager), typeof(GstUnityBridgeTexture), typeof(AccountManager) })
        {
            boot.AddComponent(t);
        }
    }

    /// <summary>Scene "Start": the root canvas, scaled per orientation, holding UIRoot.</summary>
    public static void Start()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<UICanvas>();
        canvas.AddComponent<GraphicRaycaster>();
        canvas.AddComponent<CanvasLandscape>();
        canvas.AddComponent<CanvasPortrait>();
        GameObject root = new GameObject("UIRoot");
        RectTransform rect = (RectTransform)root.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        root.transform.SetParent(canvas.transform);
        root.AddComponent<SceneLandscape>();
        root.AddComponent<ScenePortrait>();
        root.AddComponent<UIRoot>();
    }
}

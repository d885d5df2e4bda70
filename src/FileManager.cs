using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloads files through WWW and hands them back as Texture2D, Sprite or text. With cache set, a
/// file is kept under persistentDataPath/cache (named by its url) and later loads read it from
/// there. A url without a scheme is a path on the current game server. The callback always runs,
/// with null when the download failed.
/// </summary>
public class FileManager : SingletonBehaviour<FileManager>
{
    public void LoadTexture(long id, string url, bool cache, Action<long, Texture2D> callback)
    {
        StartCoroutine(Load(url, cache, (byte[] data) => callback(id, ToTexture(data))));
    }

    public void LoadSprite(long id, string url, bool cache, Action<long, Sprite> callback)
    {
        StartCoroutine(Load(url, cache, (byte[] data) =>
        {
            Texture2D texture = ToTexture(data);
            callback(id, texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }));
    }

    public void LoadText(long id, string url, bool cache, Action<long, string> callback)
    {
        StartCoroutine(Load(url, cache, (byte[] data) => callback(id, data == null ? null : Encoding.UTF8.GetString(data))));
    }

    private Texture2D ToTexture(byte[] data)
    {
        if (data == null)
            return null;
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(data) ? texture : null;
    }

    private string CacheFile(string url)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
            return System.IO.Path.Combine(Path, "cache", BitConverter.ToString(hash).Replace("-", "").ToLower());
        }
    }

    private IEnumerator Load(string url, bool cache, Action<byte[]> done)
    {
        if (string.IsNullOrEmpty(url))
        {
            done(null);
            yield break;
        }
        // An item's icon names its animation frames, joined by ',' or ';': the first stands for it.
        url = url.Split(',', ';')[0];
        if (!url.Contains("://"))
        {
            ServerList.ServerInfo server = SingletonBehaviour<ServerList>.getInstance().CurrentServer;
            url = server.Protocol + "://" + server.Domain + (url.StartsWith("/") ? url : "/" + url);
        }
        string file = CacheFile(url);
        if (cache && File.Exists(file))
        {
            done(File.ReadAllBytes(file));
            yield break;
        }
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("FileManager " + url + ": " + www.error);
            done(null);
            yield break;
        }
        if (cache)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllBytes(file, www.bytes);
        }
        done(www.bytes);
    }
}

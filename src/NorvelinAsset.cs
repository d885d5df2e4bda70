/*
 * Decides which resource files to download by comparing a local version manifest with the one on
 * the CDN. Each manifest is a JSON object that maps a file key to a version string. onCreate makes
 * sure a local manifest exists, fetches the remote one, and gives the upgrade panel a queue of CDN
 * paths whose versions differ. When the panel reports completion, the login view is opened, this
 * view is removed and the remote manifest replaces the local one.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class NorvelinAsset : UIView
{
    [SerializeField]
    Asset_Upgrade upgrade;
    [SerializeField]
    public string VERSION = "version.cache";
    string CDN = "https://res.cdn.example/ufo_res/Android/";
    public Dictionary<string, string> oldDic;
    public Dictionary<string, string> newDic;

    protected string PATH { get { return Application.persistentDataPath; } }
    protected override void onCreate()
    {
        base.onCreate();
        Debug.Log("cdn:"+CDN);
        upgrade.gameObject.SetActive(true);
        // A missing manifest is created as "{}" and parses to an empty map, so on first run every
        // remote entry counts as changed.
        FileInfo f = new FileInfo(Path.Combine(PATH,VERSION));
        if (!f.Exists)
        {
            StreamWriter sw = f.CreateText();
            sw.WriteLine("{}");
            sw.Close();
            sw.Dispose();
        }
        var local = File.ReadAllText(Path.Combine(PATH, VERSION));
        oldDic = JsonMapper.ToObject<Dictionary<string, string>>(local);
        // Everything after this runs in the callback, once the remote manifest text has arrived.
        FileManager.getInstance().LoadText(0L, Path.Combine(CDN, VERSION), false, (id, text) =>
        {
            newDic = JsonMapper.ToObject<Dictionary<string, string>>(text);
            upgrade.Create(CheckVersion(oldDic, newDic),
                () => {
                    UIRoot.Root.AddView("UI/U_Login", Vector3.zero, Vector3.one, Quaternion.identity);
                    RemoveView();
                    // The local manifest is written only after the upgrade panel finishes, so an
                    // interrupted run compares against the old versions and queues the same files
                    // again.
                    File.WriteAllText(Path.Combine(PATH, VERSION), text);
                }
                );
        }
            );
    }
    void Upgate()
    {

    }
    /// <summary>
    /// Queues only keys whose remote version differs from the local one; keys found only locally
    /// are ignored. For example, local {"a":"1"} and remote {"a":"2","b":"1"} queue the CDN paths
    /// for "a" and "b".
    /// </summary>
    public Queue<string> CheckVersion(Dictionary<string,string> local, Dictionary<string, string> www)
    {
        Queue<string> newList = new Queue<string>();
        foreach (KeyValuePair<string,string> kv in www)
        {
            // A key missing locally leaves version null, which never equals a remote string, so
            // that file is queued.
            string version; local.TryGetValue(kv.Key, out version);
            if (version != kv.Value)
            {
                newList.Enqueue(Path.Combine(CDN, kv.Key));
               
            }

        }
        return newList;
    }
   
}

/*
 * Loads prefabs either from Resources or from asset bundle files under Path, caching each bundle's
 * prefab by its path. ResourcesLoad first loads the bundle's dependencies by calling itself for
 * each one. It finds them through the manifest, which is loaded once from the StreamingAssets
 * bundle. It then opens the bundle and loads the asset named after the last path segment.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class PrefabsManager : SingletonBehaviour<PrefabsManager>
{
    public AssetBundleManifest manifest;
    public Dictionary<string, GameObject> bundles = new Dictionary<string,GameObject>();

    public GameObject Load(string uri)
    {
        return Resources.Load<GameObject>(uri);
    }

    public GameObject ResourcesLoad(string url)
    {
        LoadDependency(url);
        GameObject go = null;
        if (bundles.ContainsKey(url))
        {
            go = bundles[url];
        }
		else{
            int slash = url.LastIndexOf('/');
            // The prefab name is the text after the last slash, so "ui/shop" gives "shop". A path
            // without a slash gives the whole path, because LastIndexOf returns -1.
            string prefab = url.Substring(slash + 1);
            AssetBundle bundle = AssetBundle.LoadFromFile(Path+"/"+url);
	        if (bundle != null)
	        {
                go = bundle.LoadAsset<GameObject>(prefab);
	            // A null asset is cached too, so later calls return null straight away.
	            bundles[url] = go;
	        }
        }
        return go;
    }

    public void LoadDependency(string assetBundleName)
    {
        if (manifest == null)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(Path + "/StreamingAssets");
            manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        }
        string[] depends = manifest.GetAllDependencies(assetBundleName);
        foreach (string name in depends)
            ResourcesLoad(name);
    }
}

using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Provinces and their cities for the address form, read once from StreamingAssets/citynames
/// (a JSON object: province name -> list of city names, in display order).
/// </summary>
public static class CityNameManager
{
    public static List<string> province = new List<string>();
    public static Dictionary<string, List<string>> city = new Dictionary<string, List<string>>();

    static CityNameManager()
    {
        JsonData data = JsonMapper.ToObject(File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "citynames")));
        foreach (string name in data.Keys)
        {
            List<string> cities = new List<string>();
            for (int i = 0; i < data[name].Count; i++)
                cities.Add((string)data[name][i]);
            province.Add(name);
            city.Add(name, cities);
        }
    }

    public static string Province(int idx)
    {
        return idx >= 0 && idx < province.Count ? province[idx] : string.Empty;
    }

    public static string City(int provinceIdx, int cityIdx)
    {
        List<string> cities;
        if (!city.TryGetValue(Province(provinceIdx), out cities) || cityIdx < 0 || cityIdx >= cities.Count)
            return string.Empty;
        return cities[cityIdx];
    }
}

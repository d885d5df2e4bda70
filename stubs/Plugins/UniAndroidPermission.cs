// Stand-in for the APK-install plug-in: records the package it was asked to install.
using System.Collections.Generic;
using UnityEngine;

public static class UniAndroidPermission
{
    public static readonly List<string> Installed = new List<string>();

    public static void InstallAPK(string path)
    {
        Debug.Log("InstallAPK " + path);
        Installed.Add(path);
    }
}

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

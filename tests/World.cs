using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from an empty engine, with settings of its own that point at this machine.
/// </summary>
static class World
{
    public static void New()
    {
        EngineLoop.Reset();
        PlayerPrefs.path = Path.GetTempFileName();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("serverUrl", "http://127.0.0.1:9");
        PlayerPrefs.SetString("socketUrl", "ws://127.0.0.1:9");
    }

    /// <summary>A template ("prefab"): active itself, kept under an inactive holder.</summary>
    public static GameObject Template(string name)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var template = new GameObject(name);
        template.transform.SetParent(holder.transform);
        return template;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }
}

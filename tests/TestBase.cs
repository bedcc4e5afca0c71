using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the player anew: an empty scene, clocks at zero and its own persistent data folder.
/// </summary>
public abstract class TestBase : IDisposable
{
    protected readonly string strDataPath;

    protected TestBase()
    {
        EngineLoop.Reset();
        strDataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = strDataPath;
        Application.systemLanguage = SystemLanguage.English;
        LocalizationText.SetLanguage("EN");
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(strDataPath, true); } catch (IOException) { }
    }

    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}

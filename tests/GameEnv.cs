using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Resource;
using Soldevio.Core;
using UnityEngine;

/// <summary>
/// Gives each test a fresh game: an empty scene, its own persistent folder and preferences, the PC
/// platform, no device answers, the singletons dropped, and the log collected.
/// </summary>
public class GameEnv : IDisposable
{
    public readonly string persistentPath;
    public readonly List<string> log = new List<string>();

    public GameEnv(string platform = "LinuxPlayer")
    {
        Engine.Clear();
        Time.timeScale = 1f;
        foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles()) bundle.Unload(true);
        persistentPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", persistentPath);
        Environment.SetEnvironmentVariable("GAME_PREFS_FILE", null);
        foreach (string name in Environment.GetEnvironmentVariables().Keys)
        {
            if (name.StartsWith("GAME_DEVICE_")) Environment.SetEnvironmentVariable(name, null);
        }
        // Named hosts a test does not serve meet a closed loopback port, never the outside network.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1/");
        ResetStatics();
        Application.logMessageReceived += OnLog;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (log) log.Add(type + ": " + condition);
    }

    public bool Logged(string text)
    {
        lock (log) return log.Exists(l => l.Contains(text));
    }

    /// <summary>
    /// Drops every singleton of the game's code, as a new process would start without them.
    /// </summary>
    private static void ResetStatics()
    {
        if (BugUploadManager.Exists) BugUploadManager.Instance.SetUpload(false);
        foreach (Type t in typeof(ApplicationStart).Assembly.GetTypes())
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
            {
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    b.GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
        }
        SetStatic(typeof(UpdateManager), "instance", null);
        Soldevio.SDK.JhSDKInterface.Reset();
        RecordInterface.Reset();
        FilterWordProxy.isLoadKeyWord = false;
        KeyWordTools.Instance.keyTreeB = null;
        UnityUtils.bQuitApp = false;
        UpdateParmsData.isFirstEnterGame = false;
    }

    /// <summary>
    /// Starts afresh as a new run of the program would, keeping the persistent folder and preferences.
    /// </summary>
    public void Restart()
    {
        Engine.Clear();
        ResetStatics();
        lock (log) log.Clear();
    }

    /// <summary>
    /// A bundle file's bytes: a zip archive of the entries, given as name then content (text or bytes).
    /// </summary>
    public static byte[] Bundle(params object[] entries)
    {
        MemoryStream ms = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            for (int i = 0; i < entries.Length; i += 2)
            {
                byte[] data = entries[i + 1] as byte[] ?? System.Text.Encoding.UTF8.GetBytes((string)entries[i + 1]);
                using (Stream s = zip.CreateEntry((string)entries[i]).Open()) s.Write(data, 0, data.Length);
            }
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Writes the bundle into the cache folder, where the loaders look first.
    /// </summary>
    public void WriteBundle(string name, params object[] entries)
    {
        string path = Path.Combine(persistentPath, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Bundle(entries));
    }

    public static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        if (BugUploadManager.Exists) BugUploadManager.Instance.SetUpload(false);
        Engine.Clear();
        try
        {
            Directory.Delete(persistentPath, true);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
        if (File.Exists(persistentPath + ".prefs")) File.Delete(persistentPath + ".prefs");
    }
}

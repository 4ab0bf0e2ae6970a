using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for the game's scripts. It points the data and persistent paths,
/// creates the scene's objects the scripts expect (the object holding ApplicationStart, the object named
/// "LuaManager") and runs frames, the log going to the console. Settings: GAME_PLATFORM,
/// GAME_DATA_PATH, GAME_PERSISTENT_PATH (see the engine stand-in's Application) and GAME_RUN_SECONDS,
/// how many simulated seconds to run (default 10) unless the game quits first.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH")))
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", Environment.CurrentDirectory + "/persistent");
        }
        float seconds;
        if (!float.TryParse(Environment.GetEnvironmentVariable("GAME_RUN_SECONDS"), out seconds)) seconds = 10f;

        CreateScene();
        while (!Engine.quitRequested && Time.time < seconds)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(1);
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>
    /// The scene's objects, as the game's scene holds them.
    /// </summary>
    public static GameObject CreateScene()
    {
        new GameObject("LuaManager");
        GameObject main = new GameObject("ApplicationStart");
        main.AddComponent<ApplicationStart>();
        return main;
    }
}

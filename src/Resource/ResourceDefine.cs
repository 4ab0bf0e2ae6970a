using UnityEngine;

namespace Resource
{
    /// <summary>
    /// Called once the update manager has finished and the game can start.
    /// </summary>
    public delegate void UpdateFinishCallback();

    /// <summary>
    /// Receives a loaded asset (null when it is not found) and the caller's parms.
    /// </summary>
    public delegate void ResourceCallback(Object obj, object parms);

    public enum NetworkState
    {
        None = 0,
        Enable = 1,
    }

    /// <summary>
    /// Read by Lua through UpdateParmsData.GetNetworkType as an int.
    /// </summary>
    public enum NetworkType
    {
        LAN = 0,
        WAN = 1,
    }

    public enum VersionType
    {
        Debug = 0,
        Stable = 1,
        CopyRight = 2,
        ReleaseFTP = 3,
        ReleaseCDN = 4,
    }

    /// <summary>
    /// Where an asset list entry's file comes from, as bits of UpdateFileInfo.location beside those of
    /// UpdateFileTag: Network is UpdateFileTag.InLocalPath (downloaded into the cache, the "location &amp; 1"
    /// checks); Bulitin marks a file shipped inside the app, never fetched as a new file.
    /// </summary>
    public enum FileFrom
    {
        Network = UpdateFileTag.InLocalPath,
        Bulitin = 0x0010,
    }
}

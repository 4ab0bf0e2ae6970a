/*
 * Holds process-wide update settings as static state: version strings, channel and game
 * identifiers, flags, and the network and version types. Enum-typed fields carry [NoToLua] and are
 * reached from Lua through setter and getter methods that take tags or return ints. isPreServer is
 * computed on each read from PlayerPrefs, so other code sees preference changes at once.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

namespace Resource
{
    public class UpdateParmsData
    {
        #region 2014-9-10 添加，热更新功能
        /// <summary>
        /// Maps configuration tags to version types. SetVersionType treats any tag missing from
        /// this table as Debug.
        /// </summary>
        [NoToLua]
        public static Dictionary<string, VersionType> dicVersionType = new Dictionary<string, VersionType>()
        {
            {"release_ftp",VersionType.ReleaseFTP},
            {"release_cdn", VersionType.ReleaseCDN},
            {"copyright", VersionType.CopyRight},
            {"stable", VersionType.Stable},
            {"debug", VersionType.Debug}
        };
        #endregion

        public static bool isPreServer
        {
            // A stored value of exactly 1 selects the pre-server. A missing key defaults to 0,
            // which selects the normal server.
            get { return 1 == PlayerPrefs.GetInt("isPreServer", 0); } 
        }

        public static bool isFirstEnterGame = false;

        public static bool isUpdate = false;
        public static bool isUseSDK = false;
        public static bool isInWhiteList = false;
        public static string buildTime = string.Empty;
        public static string strAppVersion = string.Empty;
        public static string strResVersion = string.Empty;
        public static string strCodeVersion = string.Empty;
        public static string strChanneld = string.Empty;
        public static string strGameChanneld = string.Empty;
        public static string strGameId = string.Empty;
        public static string strStreamVes = string.Empty;

        [NoToLua]
        public static NetworkType networkType = NetworkType.LAN;

        public static void SetNetworkType(string tag)
        {
            // Only the exact lowercase "wan" selects WAN. Any other tag, including null, gives
            // LAN.
            networkType = "wan" == tag ? NetworkType.WAN : NetworkType.LAN;
        }

        public static int GetNetworkType()
        {
            return (int) networkType;
        }

        [NoToLua]
        public static VersionType versionType = VersionType.Debug;

        public static void SetVersionType(string tag)
        {
            // A null tag makes ContainsKey throw, so callers must pass a non-null string.
            if (dicVersionType.ContainsKey(tag))
            {
                versionType = dicVersionType[tag];
            }
            else
            {
                versionType = VersionType.Debug;
            }
        }

        public static int GetVersionType()
        {
            return (int) versionType;
        }

        public static string version
        {
            // Example: app "1", res "2", code "3" gives "1.2.3". Empty parts still keep their
            // dots.
            get { return string.Format("{0}.{1}.{2}", strAppVersion, strResVersion, strCodeVersion); }
        }
    }
}

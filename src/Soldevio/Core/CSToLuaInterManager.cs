using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// Helpers that Lua calls on the C# side.
    /// </summary>
    public class CSToLuaInterManager
    {
        // TODO(issue 3): every member below.
        public static void PrintType(object obj, params object[] args) { }
        public static string GetMD5(string str) { return null; }
        /// <summary>The last ping Lua reported (StaticInfoShow shows it).</summary>
        public static float ping;
        public static void UpdatePingValue(float pingValue) { ping = pingValue; }
        public static long LongSub(long a, long b) { return 0; }
        public static long LongAdd(long a, long b) { return 0; }
        public static float LongDiv(long a, long b) { return 0; }
        public static float LongDivFloor(long a, long b) { return 0; }
        public static bool LongMax(long a, long b) { return false; }
        public static bool LongEquip(long a, long b) { return false; }
        public static bool LongNoMax(long a, long b) { return false; }
        public static long LongMul(double a, long b) { return 0; }
        public static void OnIntoGame() { }
        public static void AddButtonClick(UIButton btn, EventDelegate.Callback call) { }
        public static void AddButtonClick(GameObject go, EventDelegate.Callback call) { }
        public static void SetEventDelegate(List<EventDelegate> list, EventDelegate.Callback call, bool onlyCallable) { }
        public static void SetGameObjectParent(GameObject f, GameObject parent, bool worldPositionStays) { }
        public static void SetGameObjectLayer(GameObject obj, int layer) { }
        public static GameObject GetChild(GameObject go, string childName) { return null; }
        public static GameObject GetChild(Transform transform, string childName) { return null; }
        public static Component AddComponent(GameObject obj, Type type) { return null; }
        public static Component AddComponent(GameObject obj, string type) { return null; }
        public static Component GetComponent(GameObject obj, Type type) { return null; }
        public static Component GetComponent(GameObject obj, string type) { return null; }
        public static Component TryGetComponent(GameObject obj, Type type) { return null; }
        public static Component TryGetComponent(GameObject obj, string type) { return null; }
        public static Component GetChildComponent(GameObject obj, string indexPath, Type type) { return null; }
        public static Component GetChildComponent(GameObject obj, string indexPath, string type) { return null; }
        public static void RevertPosition(UIScrollView panel) { }
    }
}

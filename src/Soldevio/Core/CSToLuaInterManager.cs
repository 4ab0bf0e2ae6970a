/*
 * Static helpers that Lua calls to do work the script side cannot do itself: 64-bit integer
 * arithmetic and comparison, finding and adding components by type or by type name, finding
 * children by name or index path, parenting, and button callbacks, plus a few calls passed on to
 * other game services. The string overloads of AddComponent, TryGetComponent and GetChildComponent
 * resolve the name through TypeOf and then forward to the Type overloads. Most methods dereference
 * their object arguments directly, so a null GameObject raises NullReferenceException.
 */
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
        /// <summary>The last ping Lua reported (StaticInfoShow shows it).</summary>
        public static float ping;

        public static void PrintType(object obj, params object[] args)
        {
            // Logs the runtime type's full name, then the extra arguments joined by spaces; a
            // Transform with args 1 and "a" logs "UnityEngine.Transform 1 a".
            Debug.Log((obj == null ? "null" : obj.GetType().FullName) + " " + string.Join(" ", args));
        }

        public static string GetMD5(string str)
        {
            return UpdateUtils.GetMD5(str);
        }

        public static void UpdatePingValue(float pingValue)
        {
            ping = pingValue;
        }

        public static long LongSub(long a, long b)
        {
            return a - b;
        }

        public static long LongAdd(long a, long b)
        {
            return a + b;
        }

        public static float LongDiv(long a, long b)
        {
            // Both operands are widened to double before dividing, so a zero divisor gives
            // infinity or NaN instead of throwing; LongDiv(7, 2) gives 3.5.
            return (float)((double)a / b);
        }

        public static float LongDivFloor(long a, long b)
        {
            // Rounds toward negative infinity, not toward zero: LongDivFloor(-7, 2) gives -4.
            return (float)Math.Floor((double)a / b);
        }

        public static bool LongMax(long a, long b)
        {
            // True only when a is strictly greater than b, so LongMax(3, 3) is false.
            return a > b;
        }

        public static bool LongEquip(long a, long b)
        {
            return a == b;
        }

        public static bool LongNoMax(long a, long b)
        {
            return !LongMax(a, b);
        }

        /// <summary>
        /// Computed in decimal, so the product stays exact past 2^53.
        /// </summary>
        public static long LongMul(double a, long b)
        {
            // The cast to decimal throws OverflowException for NaN, infinity or values beyond
            // decimal's range. The final cast drops any fraction toward zero, so LongMul(1.5, 3)
            // gives 4.
            return (long)((decimal)a * b);
        }

        public static void OnIntoGame()
        {
            AppFacde.Instance.RetrieveProxy<LuaManagerProxy>(AppFacde.Lua).OnIntoGame();
        }

        public static void AddButtonClick(UIButton btn, EventDelegate.Callback call)
        {
            EventDelegate.Add(btn.onClick, call);
        }

        /// <summary>
        /// Adds the UIButton the object lacks before adding the callback.
        /// </summary>
        public static void AddButtonClick(GameObject go, EventDelegate.Callback call)
        {
            AddButtonClick((UIButton)TryGetComponent(go, typeof(UIButton)), call);
        }

        public static void SetEventDelegate(List<EventDelegate> list, EventDelegate.Callback call, bool onlyCallable)
        {
            NxUICommonTools.SetEventDel(list, call, onlyCallable);
        }

        public static void SetGameObjectParent(GameObject go, GameObject parent, bool worldPositionStays)
        {
            // A null parent detaches the object to the scene root; worldPositionStays chooses
            // whether it keeps its world position or its local one.
            go.transform.SetParent(parent == null ? null : parent.transform, worldPositionStays);
        }

        public static void SetGameObjectLayer(GameObject obj, int layer)
        {
            obj.layer = layer;
        }

        public static GameObject GetChild(GameObject go, string childName)
        {
            return NxUICommonTools.GetChild(go, childName);
        }

        public static GameObject GetChild(Transform transform, string childName)
        {
            return NxUICommonTools.GetChild(transform == null ? null : transform.gameObject, childName);
        }

        public static Component AddComponent(GameObject obj, Type type)
        {
            return obj.AddComponent(type);
        }

        public static Component AddComponent(GameObject obj, string type)
        {
            return AddComponent(obj, TypeOf(type));
        }

        public static Component GetComponent(GameObject obj, Type type)
        {
            return obj.GetComponent(type);
        }

        public static Component GetComponent(GameObject obj, string type)
        {
            // The name goes straight to the engine's own string lookup, unlike the string
            // overloads of AddComponent and TryGetComponent, which go through TypeOf.
            return obj.GetComponent(type);
        }

        /// <summary>
        /// The component of the type, added when the object has none.
        /// </summary>
        public static Component TryGetComponent(GameObject obj, Type type)
        {
            Component comp = obj.GetComponent(type);
            // This uses the engine's overloaded null check, so a destroyed component also counts
            // as missing and a new one is added.
            return comp != null ? comp : obj.AddComponent(type);
        }

        public static Component TryGetComponent(GameObject obj, string type)
        {
            return TryGetComponent(obj, TypeOf(type));
        }

        /// <summary>
        /// The component of the child reached by child indices, such as "0/2" (the first child's
        /// third child).
        /// </summary>
        public static Component GetChildComponent(GameObject obj, string indexPath, Type type)
        {
            Transform t = obj.transform;
            foreach (string index in indexPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // int.Parse throws on a part that is not a number, and GetChild throws when the
                // index is out of range. An empty path returns the component on obj itself.
                t = t.GetChild(int.Parse(index));
            }
            return t.GetComponent(type);
        }

        public static Component GetChildComponent(GameObject obj, string indexPath, string type)
        {
            return GetChildComponent(obj, indexPath, TypeOf(type));
        }

        public static void RevertPosition(UIScrollView panel)
        {
            panel.ResetPosition();
        }

        /// <summary>
        /// A component class by its name, with or without its namespace (as GetComponent takes it),
        /// from the game's code, or else from the engine's and the UI's.
        /// </summary>
        private static Type TypeOf(string name)
        {
            // The game's own assembly is searched first, so a class there with the same name wins
            // over an engine class.
            foreach (System.Reflection.Assembly assembly in new[] { typeof(CSToLuaInterManager).Assembly, typeof(GameObject).Assembly })
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (typeof(Component).IsAssignableFrom(type) && (type.Name == name || type.FullName == name))
                    {
                        return type;
                    }
                }
            }
            // An unknown name throws instead of returning null, so the string overloads of
            // AddComponent, TryGetComponent and GetChildComponent never get a null type.
            throw new ArgumentException("no type named " + name);
        }
    }
}

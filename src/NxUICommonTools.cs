using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for finding UI children and wiring their events.
/// </summary>
public static class NxUICommonTools
{
    /// <summary>
    /// The first descendant (depth first) of go with the name, or null.
    /// </summary>
    public static GameObject GetChild(GameObject go, string name)
    {
        if (go == null) return null;
        foreach (Transform child in go.transform)
        {
            if (child.name == name) return child.gameObject;
            GameObject found = GetChild(child.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    public static T GetChild<T>(GameObject go, string name) where T : Component
    {
        GameObject child = GetChild(go, name);
        return child == null ? null : child.GetComponent<T>();
    }

    /// <summary>
    /// Adds the callback to the list; with onlyCallable it replaces what the list held.
    /// </summary>
    public static void SetEventDel(List<EventDelegate> list, EventDelegate.Callback callback, bool onlyCallable)
    {
        if (onlyCallable)
        {
            EventDelegate.Set(list, callback);
        }
        else
        {
            EventDelegate.Add(list, callback);
        }
    }
}

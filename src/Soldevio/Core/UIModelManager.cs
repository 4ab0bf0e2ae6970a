using Resource;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// The UI's door to ResourceManager: loads prefabs and assets by path and places UI objects.
    /// </summary>
    public class UIModelManager : Singleton<UIModelManager>
    {
        public delegate void LoadUIFinish(GameObject obj, object parms);

        public static string strPrefabPath = "UIPb/";

        /// <summary>
        /// Loads the prefab at path, instantiates it under parent (the UI root when null) and calls back
        /// with the new object and parms.
        /// </summary>
        public void GetUIGameObject(string path, LoadUIFinish callback, GameObject parent, bool isUnload, object parms)
        {
            ResourceManager.Instance.Load(path, (obj, par) =>
            {
                GameObject go = obj == null ? null : AddChild(obj as GameObject, parent);
                if (callback != null) callback(go, par);
            }, parms, isUnload);
        }

        public void GetAssetObject(string path, ResourceCallback callback, bool isUnload, object parms)
        {
            ResourceManager.Instance.Load(path, callback, parms, isUnload);
        }

        public void UnLoad(string path, bool isAll)
        {
            ResourceManager.Instance.Unload(path, isAll);
        }

        public void DestroyUIGameObject(GameObject obj)
        {
            if (obj != null) NGUITools.Destroy(obj);
        }

        public void DestroyUIGameObject(string path, GameObject obj)
        {
            DestroyUIGameObject(obj);
            UnLoad(path, true);
        }

        public GameObject AddChild(GameObject prefab)
        {
            return AddChild(prefab, null);
        }

        public GameObject AddChild(GameObject prefab, GameObject parent)
        {
            return NGUITools.AddChild(parent == null ? LayerManager.Instance.UIRoot2D : parent, prefab);
        }
    }
}

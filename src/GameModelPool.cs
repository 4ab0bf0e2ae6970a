using System.Collections.Generic;
using Resource;
using UnityEngine;

/// <summary>
/// Pools scene models by model path, as GameSoundPool pools sounds: a freed item is hidden and kept
/// under its path once; a destroyed one is destroyed and its bundle released through ResourceManager.
/// </summary>
public class GameModelPool
{
    private readonly Dictionary<string, List<GameModelItem>> m_pooledObjects = new Dictionary<string, List<GameModelItem>>();

    public void FreeModel(GameModelItem item)
    {
        if (item.freeInPool) return;
        List<GameModelItem> freeItems;
        if (!m_pooledObjects.TryGetValue(item.modelUrl, out freeItems))
        {
            freeItems = new List<GameModelItem>();
            m_pooledObjects.Add(item.modelUrl, freeItems);
        }
        freeItems.Add(item);
        item.freeInPool = true;
        item.HideItem();
    }

    public void DestroyModel(GameModelItem item)
    {
        List<GameModelItem> freeItems;
        if (m_pooledObjects.TryGetValue(item.modelUrl, out freeItems)) freeItems.Remove(item);
        item.freeInPool = false;
        Object.Destroy(item.gameObject);
        ResourceManager.Instance.Unload(item.modelUrl, true, false);
    }
}

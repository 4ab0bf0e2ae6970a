/*
 * Gives scene roots through one shared instance. Each property first looks for an existing object
 * by name and creates one only when none is found. The result is cached until the engine's null
 * check reports it gone.
 */
using UnityEngine;

/// <summary>
/// The scene's root objects: the 2D UI root and the sound root, made on first use and kept across
/// scene loads.
/// </summary>
public class LayerManager
{
    private static LayerManager m_instance;

    private GameObject m_uiRoot2D;
    private GameObject m_soundRoot;

    public static LayerManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new LayerManager();
            }
            return m_instance;
        }
    }

    public GameObject UIRoot2D
    {
        get
        {
            if (m_uiRoot2D == null)
            {
                m_uiRoot2D = GameObject.Find("UIRoot2D") ?? CreateRoot("UIRoot2D");
                // The UI root always carries a UIRoot component, even when a scene object of that
                // name was found without one.
                if (m_uiRoot2D.GetComponent<UIRoot>() == null) m_uiRoot2D.AddComponent<UIRoot>();
            }
            return m_uiRoot2D;
        }
    }

    public GameObject SoundRoot
    {
        get
        {
            if (m_soundRoot == null)
            {
                m_soundRoot = GameObject.Find("SoundRoot") ?? CreateRoot("SoundRoot");
            }
            return m_soundRoot;
        }
    }

    private static GameObject CreateRoot(string name)
    {
        GameObject go = new GameObject(name);
        // Only roots created here survive scene loads; a root found by name keeps its own
        // lifetime.
        Object.DontDestroyOnLoad(go);
        return go;
    }
}

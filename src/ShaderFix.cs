/*
 * Rebinds the shader of each material in this hierarchy by looking up its own name with
 * Shader.Find. It walks every transform, the root included, and covers renderers and, on objects
 * without a renderer, projectors; the root's own projector is also handled at the end.
 */
using UnityEngine;

public class ShaderFix : MonoBehaviour
{
	void Awake()
	{
        Spine.Unity.SkeletonRenderer spine;
        foreach (Transform trans in gameObject.GetComponentsInChildren<Transform>())
        {
            spine = trans.gameObject.GetComponent<Spine.Unity.SkeletonRenderer>();
            if (null != spine)
            {
                Renderer render = trans.gameObject.GetComponent<Renderer>();
                if (null != render)
                {
                    // Spine renderers are changed through sharedMaterials, so the shared material
                    // assets are edited and no per-renderer copies are made.
                    for (int i = 0; i < render.sharedMaterials.Length; i++)
                    {
                        Material material = render.sharedMaterials[i];
                        material.shader = Shader.Find(material.shader.name);
                    }
                }
            }else
            {
                Renderer render = trans.gameObject.GetComponent<Renderer>();
                if (null != render)
                {
                    // Other renderers go through materials, which in Unity gives each renderer its
                    // own material instances.
                    for (int i = 0; i < render.materials.Length; i++)
                    {
                        Material material = render.materials[i];
                        material.shader = Shader.Find(material.shader.name);
                    }
                }else
                {
                    Projector projector= trans.gameObject.GetComponent<Projector>();
                    if (projector != null)
                    {
                        projector.material.shader = Shader.Find(projector.material.shader.name);
                    }
                }
            }
        }
        Projector mProjector= GetComponent<Projector>();
        if (mProjector != null)
        {
            mProjector.material.shader = Shader.Find(mProjector.material.shader.name);
        }
    }
}

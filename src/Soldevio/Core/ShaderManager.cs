using System;
using Resource;

namespace Soldevio.Core
{
    /// <summary>
    /// Keeps the game's shader bundle loaded, so that Shader.Find finds the shaders ShaderConfig and
    /// ShaderEffectType name.
    /// </summary>
    public class ShaderManager : Singleton<ShaderManager>
    {
        public const string ShaderBundle = "shader";

        private bool m_isLoaded = false;

        /// <summary>
        /// Loads the shader bundle, never to be unloaded, then calls back; once it is loaded, calls
        /// back at once.
        /// </summary>
        public void Init(Action callback)
        {
            if (m_isLoaded)
            {
                callback();
                return;
            }
            ResourceManager.Instance.Load(ShaderBundle, (obj, parms) =>
            {
                m_isLoaded = true;
                callback();
            }, null, false);
        }
    }
}

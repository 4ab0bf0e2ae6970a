using System;

namespace Soldevio.Core
{
    /// <summary>
    /// Keeps the game's shader bundle loaded.
    /// </summary>
    public class ShaderManager : Singleton<ShaderManager>
    {
        public void Init(Action callback)
        {
            // TODO(issue 3): load the shader bundle first.
            callback();
        }
    }
}

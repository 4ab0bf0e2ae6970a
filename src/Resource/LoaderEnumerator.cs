/*
 * Yield instruction that suspends a coroutine until the wrapped AssetBundleLoader reports
 * LoadState.Loaded, with Current exposing the loader's present state. A loader that never reaches
 * Loaded keeps the coroutine waiting.
 */
using UnityEngine;

namespace Resource
{
    /// <summary>
    /// Resources加载迭代器
    /// </summary>
    public class LoaderEnumerator : CustomYieldInstruction
    {
        private AssetBundleLoader m_loader;

        public LoaderEnumerator(AssetBundleLoader loader)
        {
            m_loader = loader;
        }

        public object Current
        {
            get
            {
                return m_loader.loadState;
            }
        }

        public override bool keepWaiting
        {
            get { return  AssetBundleLoader.LoadState.Loaded != m_loader.loadState; }
        }
    }
}

/********************************************************************************** 
 * 声音资源的加载、释放在这个类中处理。
 ***********************************************************************************/
using UnityEngine;
namespace Soldevio.Core
{
    public class SoundResItem
    {
        /// <summary>
        /// Decides what Free does: true returns this item to its own soundPool, false destroys it
        /// through the shared GameSoundPool instance.
        /// </summary>
        public bool isDontDestroy = false;
        protected bool m_freeInPool = false;					// 是否进入音效对象池
        protected string m_soundUrl = null;					// 音效资源路径（即ResourceItem.Url）
        protected GameObject m_gameObject = null;				// 资源对象（独立）。
        protected AudioSource m_audioSource = null;				// AudioSource
        protected GameSoundPool m_soundPool = null;             // 对象缓存池
        /// <summary>
        /// 在声音根节点下创建带AudioSource的对象，实例化一个【音效资源释放类】。
        /// </summary>
        /// <param name="soundUrl"></param>
        public SoundResItem(string soundUrl)
        {
            // Each item gets its own child object under the sound root, named after the URL, so
            // the scene hierarchy shows which sound each object plays.
            m_gameObject = NGUITools.AddChild(LayerManager.Instance.SoundRoot);
            m_gameObject.name = soundUrl;
            // The new AudioSource has no clip yet, so GetSoundLen returns 0 until a clip is
            // assigned.
            m_audioSource = m_gameObject.AddComponent<AudioSource>();
            this.soundUrl = soundUrl;
        }
        /// <summary>
        /// 资源对象。
        /// </summary>
        public GameObject gameObject
        {
            get { return m_gameObject; }
            set { m_gameObject = value; }
        }
        /// <summary>
        /// 标记是否入音效对象池。
        /// </summary>
        public bool freeInPool
        {
            get { return m_freeInPool; }
            set { m_freeInPool = value; }
        }
        /// <summary>
        /// 音效对象的资源路径。
        /// </summary>
        public string soundUrl
        {
            get { return m_soundUrl; }
            set { m_soundUrl = value; }
        }
        /// <summary>
        /// 音效的声源。
        /// </summary>
        public AudioSource audioSource
        {
            get { return m_audioSource; }
        }
        /// <summary>
        /// 缓存音效的容器。
        /// </summary>
        public GameSoundPool soundPool
        {
            get { return m_soundPool; }
            set { m_soundPool = value; }
        }
        /// <summary>
        /// 播放音频。
        /// </summary>
        /// <param name="fltVolume">音量</param>
        /// <param name="bLoop">重复播放</param>
        /// <param name="fltPitch">速度</param>
        public void PlaySound(float fltVolume, bool bLoop = false, float fltPitch = 1f)
        {
            if (null != audioSource)
            {
                // The object is activated before Play because StopSound deactivates it and Unity
                // will not play an AudioSource on an inactive object.
                gameObject.SetActive(true);

                audioSource.volume = fltVolume;
                audioSource.loop = bLoop;
                audioSource.pitch = fltPitch;
                audioSource.Play();
            }
        }
        /// <summary>
        /// 停止音频。
        /// </summary>
        public void StopSound()
        {
            if (null != audioSource)
            {
                audioSource.Stop();
                // Deactivating after stopping leaves the object idle until PlaySound turns it back
                // on.
                gameObject.SetActive(false);
            }
		}
		/// <summary>
		/// 设置音量
		/// </summary>
		/// <param name="fltVolume"></param>
		public void SetVolume(float fltVolume = 1)
		{
			if (null != audioSource)
			{
				audioSource.volume = fltVolume;
			}
		}
		/// <summary>
		/// 是否正在播放
		/// </summary>
		/// <returns></returns>
		public bool IsPlaying()
		{
			if (null != audioSource)
			{
				// Without an AudioSource this reports false instead of throwing.
				return audioSource.isPlaying;
			}
			return false;
		}
        /// <summary>
        /// 暂停音频。
        /// </summary>
        public void Pause()
        {
            // Unlike StopSound, Pause leaves the object active.
            if (null != audioSource)
                audioSource.Pause();
        }
        /// <summary>
        /// 继续播放音频。
        /// </summary>
        public void Resume()
        {
            if (null != audioSource)
                audioSource.Play();
        }
        /// <summary>
        /// 释放音效：1、用于音效并入并管理释放策略的【音效释放池】。2、单例播放和重复播放的音效管理容器。
        /// </summary>
        public void Free()
        {
            // This path calls m_soundPool directly, so soundPool must be set before Free is called
            // on an item whose isDontDestroy is true.
            if (isDontDestroy)
            {
                m_soundPool.FreeSound(this);
            }
            else
            {
                GameSoundPool.Instance.DestroySound(this);
            }
        }
        /// <summary>
        /// 获取声音播放时长。
        /// </summary>
        /// <returns>播放时长</returns>
        public float GetSoundLen()
        {
            if (null != audioSource && null != audioSource.clip)
            {
                // Length of the clip in seconds, not changed by pitch: a 10-second clip played at
                // pitch 2 finishes in 5 seconds but still reports 10.
                return audioSource.clip.length;
            }

            return 0.0f;
        }
    }
}

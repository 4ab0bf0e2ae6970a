/********************************************************************************** 
 * 音效系统的可序列化需存储数据。
 ***********************************************************************************/
namespace Soldevio.Core
{
    public class SoundSerialConfig
    {
        /// <summary>
        /// True turns sound effects off; false, the default, leaves them on.
        /// </summary>
        public bool bCloseEffect = false;             // 音效
		public bool bCloseBgm = false;                // bgm
		/// <summary>
		/// Effects start at full volume 1 and music at 0.8; the setters store any value without
		/// clamping.
		/// </summary>
		private float m_soundVolume = 1f;             // 音效音量
		private float m_musicVolume = 0.8f;           // BGM音量
		public float soundVolume
		{
			get { return m_soundVolume; }
			set { m_soundVolume = value; }
		}
		public float musicVolume
		{
			get { return m_musicVolume; }
			set { m_musicVolume = value; }
		}
	}
}

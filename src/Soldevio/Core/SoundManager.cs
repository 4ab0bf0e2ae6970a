namespace Soldevio.Core
{
    /// <summary>
    /// Plays the game's effects and music.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>
    {
        // TODO(issue 7): every member below.
        public float fltSoundVolume { get; set; }
        public float fltMusicVolume { get; set; }

        public void Update(float now, float delta) { }
        public void PlaySound(string name) { }
        public void PlaySound(string name, bool isLoop) { }
        public void PlaySound(string name, bool isLoop, int type) { }
        public void PlaySound(string name, bool isLoop, int type, bool isDontDestroy) { }
        public void StopSound(string name) { }
        public void PauseSound(string name) { }
        public void ResumeSound(string name) { }
        public void ClearSound(string name) { }
        public bool IsActiving(string name) { return false; }
        public void StopAllSound() { }
        public void StopAllEffect() { }
        public void StopAllMusic() { }
        public void EnableSound(bool enable) { }
        public void ClearSoundAndMusic() { }
        public void ClearSoundAndMusic(int id) { }
        public void ClearEffect(string name) { }
        public void StopMusic(string name) { }
    }
}

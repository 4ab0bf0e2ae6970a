using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// Plays the game's effects (type 0) and music (type 1) from the "Sound/name" bundles through
    /// GameSoundPool. A name reaches every player of that sound; the Effect and Music members reach
    /// only their kind. The switches and volumes are kept in PlayerPrefs across starts.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>
    {
        private const int TypeMusic = 1;
        private const string KeyCloseEffect = "SoundCloseEffect";
        private const string KeyCloseBgm = "SoundCloseBgm";
        private const string KeySoundVolume = "SoundVolume";
        private const string KeyMusicVolume = "MusicVolume";

        /// <summary>
        /// One play asked for; its player is set when the clip has loaded.
        /// </summary>
        private class Playing
        {
            public string name;
            public bool isMusic;
            public bool isLoop;
            public bool isPaused;
            public SoundResItem item;
        }

        private readonly List<Playing> m_playing = new List<Playing>();
        private readonly SoundSerialConfig m_config = new SoundSerialConfig();

        public SoundManager()
        {
            m_config.bCloseEffect = PlayerPrefs.GetInt(KeyCloseEffect, 0) == 1;
            m_config.bCloseBgm = PlayerPrefs.GetInt(KeyCloseBgm, 0) == 1;
            m_config.soundVolume = PlayerPrefs.GetFloat(KeySoundVolume, m_config.soundVolume);
            m_config.musicVolume = PlayerPrefs.GetFloat(KeyMusicVolume, m_config.musicVolume);
        }

        /// <summary>
        /// The effects' volume, set on the playing effects too.
        /// </summary>
        public float fltSoundVolume
        {
            get { return m_config.soundVolume; }
            set
            {
                m_config.soundVolume = value;
                SetVolume(false, value);
            }
        }

        /// <summary>
        /// The music's volume, set on the playing music too.
        /// </summary>
        public float fltMusicVolume
        {
            get { return m_config.musicVolume; }
            set
            {
                m_config.musicVolume = value;
                SetVolume(true, value);
            }
        }

        /// <summary>
        /// Frees the sounds played once that have come to their end.
        /// </summary>
        public void Update(float now, float delta)
        {
            Stop(p => p.item != null && !p.isLoop && !p.isPaused && !p.item.IsPlaying());
        }

        public void PlaySound(string name)
        {
            PlaySound(name, false);
        }

        public void PlaySound(string name, bool isLoop)
        {
            PlaySound(name, isLoop, 0);
        }

        public void PlaySound(string name, bool isLoop, int type)
        {
            PlaySound(name, isLoop, type, true);
        }

        /// <summary>
        /// Plays a sound unless its kind is switched off; with isDontDestroy its player goes back to
        /// the pool when done, otherwise it is destroyed.
        /// </summary>
        public void PlaySound(string name, bool isLoop, int type, bool isDontDestroy)
        {
            bool isMusic = type == TypeMusic;
            if (isMusic ? m_config.bCloseBgm : m_config.bCloseEffect)
            {
                return;
            }
            Playing playing = new Playing { name = name, isMusic = isMusic, isLoop = isLoop };
            m_playing.Add(playing);
            GameSoundPool.Instance.GetSound(name, (item, loop) => OnSoundLoaded(playing, item, loop), isLoop, isDontDestroy);
        }

        private void OnSoundLoaded(Playing playing, SoundResItem item, bool isLoop)
        {
            if (item == null)
            {
                m_playing.Remove(playing);
                return;
            }
            if (!m_playing.Contains(playing))
            {
                // Stopped while its clip was loading.
                GameSoundPool.Instance.DestroySound(item);
                return;
            }
            playing.item = item;
            item.PlaySound(playing.isMusic ? m_config.musicVolume : m_config.soundVolume, isLoop);
            if (playing.isPaused)
            {
                item.Pause();
            }
        }

        public void StopSound(string name)
        {
            Stop(p => p.name == name);
        }

        public void StopMusic(string name)
        {
            Stop(p => p.isMusic && p.name == name);
        }

        public void StopAllSound()
        {
            Stop(p => true);
        }

        public void StopAllEffect()
        {
            Stop(p => !p.isMusic);
        }

        public void StopAllMusic()
        {
            Stop(p => p.isMusic);
        }

        public void PauseSound(string name)
        {
            foreach (Playing p in m_playing)
            {
                if (p.name == name && !p.isPaused)
                {
                    p.isPaused = true;
                    if (p.item != null) p.item.Pause();
                }
            }
        }

        public void ResumeSound(string name)
        {
            foreach (Playing p in m_playing)
            {
                if (p.name == name && p.isPaused)
                {
                    p.isPaused = false;
                    if (p.item != null) p.item.Resume();
                }
            }
        }

        /// <summary>
        /// Stops the sound and drops its pooled players.
        /// </summary>
        public void ClearSound(string name)
        {
            StopSound(name);
            GameSoundPool.Instance.ClearPool(name);
        }

        /// <summary>
        /// Stops the effect and drops its pooled players; music of that name plays on.
        /// </summary>
        public void ClearEffect(string name)
        {
            Stop(p => !p.isMusic && p.name == name);
            GameSoundPool.Instance.ClearPool(name);
        }

        /// <summary>
        /// Whether a play of the sound is loading, playing or paused.
        /// </summary>
        public bool IsActiving(string name)
        {
            return m_playing.Exists(p => p.name == name && (p.item == null || p.isPaused || p.item.IsPlaying()));
        }

        public void ClearSoundAndMusic()
        {
            ClearSoundAndMusic(-1);
        }

        /// <summary>
        /// Stops every sound and empties the pool, keeping the bundles GameSoundPool.dicLiveAcross
        /// lists for id cached (-1: none listed).
        /// </summary>
        public void ClearSoundAndMusic(int id)
        {
            StopAllSound();
            GameSoundPool.Instance.ClearAllPool(id);
        }

        /// <summary>
        /// Switches effects and music on or off together; off stops what plays.
        /// </summary>
        public void EnableSound(bool enable)
        {
            m_config.bCloseEffect = !enable;
            m_config.bCloseBgm = !enable;
            if (!enable)
            {
                StopAllSound();
            }
            Save();
        }

        private void SetVolume(bool music, float volume)
        {
            foreach (Playing p in m_playing)
            {
                if (p.isMusic == music && p.item != null) p.item.SetVolume(volume);
            }
            Save();
        }

        private void Save()
        {
            PlayerPrefs.SetInt(KeyCloseEffect, m_config.bCloseEffect ? 1 : 0);
            PlayerPrefs.SetInt(KeyCloseBgm, m_config.bCloseBgm ? 1 : 0);
            PlayerPrefs.SetFloat(KeySoundVolume, m_config.soundVolume);
            PlayerPrefs.SetFloat(KeyMusicVolume, m_config.musicVolume);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Stops the matching plays and frees their players.
        /// </summary>
        private void Stop(Predicate<Playing> match)
        {
            for (int i = m_playing.Count - 1; i >= 0; i--)
            {
                Playing p = m_playing[i];
                if (!match(p)) continue;
                m_playing.RemoveAt(i);
                if (p.item != null)
                {
                    p.item.StopSound();
                    p.item.Free();
                }
            }
        }
    }
}

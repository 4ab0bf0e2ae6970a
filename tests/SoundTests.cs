/*
 * Plays sounds through SoundManager from generated WAV bundles and checks the AudioSources under
 * the sound root: whether effects are pooled or destroyed, whether volumes and switches persist,
 * and which bundles survive a clear. WriteSound builds the bundle, Source finds a sound's source
 * by its object name, and Playing updates the manager before reading the source so that its state
 * matches the current time.
 */
using System.Collections.Generic;
using System.IO;
using Resource;
using Soldevio.Core;
using UnityEngine;
using Xunit;

public class SoundTests
{
    // The bundle "Sound/name" in the cache folder: one 8 kHz 8-bit mono WAV.
    public static void WriteSound(GameEnv env, string name, float seconds)
    {
        // At 8000 one-byte samples a second, 0.5 s gives 4000 bytes of silence.
        int size = (int)(8000 * seconds);
        MemoryStream wav = new MemoryStream();
        BinaryWriter w = new BinaryWriter(wav);
        // The RIFF size counts the 36 header bytes after it plus the data. The 16-byte fmt chunk
        // says PCM, one channel, 8000 Hz, 8000 bytes a second, 1-byte blocks and 8 bits.
        w.Write("RIFF".ToCharArray()); w.Write(36 + size); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
        w.Write("data".ToCharArray()); w.Write(size); w.Write(new byte[size]);
        env.WriteBundle("sound/" + name, name + ".wav", wav.ToArray());
    }

    public static AudioSource Source(string name)
    {
        Transform t = LayerManager.Instance.SoundRoot.transform.Find(name);
        return t == null ? null : t.GetComponent<AudioSource>();
    }

    private static bool Playing(string name)
    {
        // Updating first lets the manager free finished sounds before the check.
        SoundManager.Instance.Update(Time.time, Time.deltaTime);
        return Source(name) != null && Source(name).isPlaying;
    }

    [Fact]
    public void OneShotEffectIsFreedToThePoolAfterItsLengthAndReused()
    {
        using (GameEnv env = new GameEnv())
        {
            WriteSound(env, "hit", 0.5f);
            WriteSound(env, "boom", 0.5f);
            SoundManager sm = SoundManager.Instance;
            sm.PlaySound("hit");
            // The final false makes boom be destroyed when done rather than pooled, as the null
            // check below shows.
            sm.PlaySound("boom", false, 0, false);
            Assert.True(sm.IsActiving("hit"));
            Assert.True(Engine.RunUntil(() => Playing("hit")));
            GameObject hit = Source("hit").gameObject, boom = Source("boom").gameObject;
            float start = Time.time;
            Assert.True(Engine.RunUntil(() => !Playing("hit") && !hit.activeSelf));
            // The effect is freed no sooner than its 0.5 s length, allowing a frame's slack.
            Assert.True(Time.time - start >= 0.45f);
            Assert.False(sm.IsActiving("hit"));
            Engine.Frame();
            Assert.True(boom == null);

            sm.PlaySound("hit");
            // Playing hit again reactivates the pooled object, so the root still has a single
            // child.
            Assert.True(hit.activeSelf && Source("hit").isPlaying);
            Assert.Equal(1, LayerManager.Instance.SoundRoot.transform.childCount);
        }
    }

    [Fact]
    public void VolumesReachPlayingSourcesAndAreKeptAndStopAllEffectLeavesMusic()
    {
        using (GameEnv env = new GameEnv())
        {
            WriteSound(env, "hit", 0.5f);
            WriteSound(env, "bgm", 0.5f);
            SoundManager sm = SoundManager.Instance;
            sm.PlaySound("hit", true);
            sm.PlaySound("bgm", true, 1);
            Assert.True(Engine.RunUntil(() => Playing("hit") && Playing("bgm")));
            // Music starts at a volume of 0.8.
            Assert.Equal(0.8f, Source("bgm").volume);
            sm.fltMusicVolume = 0.3f;
            sm.fltSoundVolume = 0.5f;
            Assert.Equal(0.3f, Source("bgm").volume);
            Assert.Equal(0.5f, Source("hit").volume);
            // A new manager reads back the saved volumes, so the settings outlive the instance.
            SoundManager next = new SoundManager();
            Assert.True(next.fltMusicVolume == 0.3f && next.fltSoundVolume == 0.5f);

            sm.StopAllEffect();
            Assert.False(sm.IsActiving("hit") || Source("hit").isPlaying);
            // StopAllEffect stops only effects: 60 frames later the music is still active and
            // playing.
            Engine.RunFrames(60);
            Assert.True(sm.IsActiving("bgm") && Playing("bgm"));
            sm.PauseSound("bgm");
            Assert.True(sm.IsActiving("bgm") && !Playing("bgm"));
            sm.ResumeSound("bgm");
            Assert.True(Playing("bgm"));
        }
    }

    [Fact]
    public void ClosedOrUnloadableSoundIsNotPlayedAndTheSwitchIsKept()
    {
        using (GameEnv env = new GameEnv())
        {
            WriteSound(env, "hit", 0.5f);
            WriteSound(env, "bgm", 0.5f);
            // The saved switch closes effects only, so music still plays.
            PlayerPrefs.SetInt("SoundCloseEffect", 1);
            SoundManager sm = SoundManager.Instance;
            sm.PlaySound("hit");
            sm.PlaySound("missing", true, 1);
            sm.PlaySound("bgm", true, 1);
            // A name without a bundle is logged and dropped.
            Assert.True(Engine.RunUntil(() => Playing("bgm") && env.Logged("Not Find Sound ===missing")));
            Assert.False(sm.IsActiving("hit") || Source("hit") != null || sm.IsActiving("missing"));

            sm.EnableSound(false);
            Assert.False(sm.IsActiving("bgm") || Source("bgm").isPlaying);
            sm.PlaySound("bgm", true, 1);
            Assert.False(sm.IsActiving("bgm"));
            // The off switch is saved, so a new manager also refuses to play music.
            sm = new SoundManager();
            sm.PlaySound("bgm", true, 1);
            Assert.False(sm.IsActiving("bgm"));
        }
    }

    [Fact]
    public void ClearSoundAndMusicKeepsTheListedSoundsCached()
    {
        using (GameEnv env = new GameEnv())
        {
            WriteSound(env, "keep", 0.5f);
            WriteSound(env, "drop", 0.5f);
            SoundManager sm = SoundManager.Instance;
            sm.PlaySound("keep", true, 1);
            sm.PlaySound("drop");
            Assert.True(Engine.RunUntil(() => Playing("keep") && Playing("drop")));
            // Bundles listed under key 3 stay loaded through ClearSoundAndMusic(3).
            GameSoundPool.Instance.dicLiveAcross[3] = new List<string> { "Sound/keep" };
            sm.ClearSoundAndMusic(3);
            Engine.Frame();
            Assert.False(sm.IsActiving("keep") || sm.IsActiving("drop"));
            // All sources are removed anyway; only the listed bundle stays.
            Assert.Equal(0, LayerManager.Instance.SoundRoot.transform.childCount);
            ResourceManager.Instance.UnloadUnusedAssets();
            List<string> loaded = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles()).ConvertAll(b => b.name);
            Assert.Contains("keep", loaded);
            Assert.DoesNotContain("drop", loaded);
        }
    }
}

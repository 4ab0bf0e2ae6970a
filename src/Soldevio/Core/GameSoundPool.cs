/*
 * Keeps idle SoundResItem instances in lists keyed by sound url. A request either reuses one of
 * those items or loads the clip from "Sound/<url>" through ResourceManager and wraps it in a new
 * item. GetSound creates a key's list on first use, and FreeSound only returns items to lists that
 * already exist. Items handed out are removed from their list, so ClearAllPool and ClearPool
 * destroy only idle items.
 */
using System;
using System.Collections.Generic;
using Resource;
using UnityEngine;
namespace Soldevio.Core
{
    public class GameSoundPool : Singleton<GameSoundPool> {

        /// <summary>
        /// The item passed in is null when the loaded clip could not be read as an AudioClip;
        /// isLoop is passed through unchanged from GetSound.
        /// </summary>
        public delegate void GetSoundFinish(SoundResItem soundItem, bool isLoop);
        private IDictionary<string, IList<SoundResItem>> m_pooledObjects = new Dictionary<string, IList<SoundResItem>>();

        /// <summary>
        /// Maps an id to resource paths that ClearAllPool hands to ResourceManager.Cache after it
        /// empties the pool.
        /// </summary>
        public Dictionary<int, List<string>> dicLiveAcross = new Dictionary<int, List<string>>();

        public void ClearAllPool(int intId)
        {
            foreach(var sounds in m_pooledObjects)
            {
                foreach(var sound in sounds.Value)
                    GameObject.Destroy(sound.gameObject);
            }
            m_pooledObjects.Clear();
            
            List<string> list = new List<string>();
            // A missing or null entry leaves the empty list, so no paths are cached.
            if (dicLiveAcross.ContainsKey(intId) && dicLiveAcross[intId] != null)
                list = dicLiveAcross[intId];

            for (int i = 0; i < list.Count; i++)
                ResourceManager.Instance.Cache(list[i]);
        }
        
        public void ClearPool(string soundName)
        {
            var url = string.Format("Sound/{0}", soundName);
            if(m_pooledObjects.ContainsKey(soundName))
            {
                var soundList = m_pooledObjects[soundName];
                foreach(var sound in soundList)
                {
                    GameObject.Destroy (sound.gameObject);
                    // Unload runs once per destroyed item, so a key holding three idle items
                    // unloads the same path three times.
                    ResourceManager.Instance.Unload(url, true, false);
                }
                m_pooledObjects.Remove (soundName);
            }
        }


        public void GetSound(string soundUrl, GetSoundFinish callBack, bool isLoop = false, bool isDontDestroy = true) {
            IList<SoundResItem> soundList = null;
            // Registering an empty list here gives later FreeSound calls for this url a list to
            // return items to.
            if (!m_pooledObjects.TryGetValue (soundUrl, out soundList)) {

                soundList = new List<SoundResItem> ();
                m_pooledObjects.Add (soundUrl, soundList);
            }

            SoundResItem sound = null;
            // The item at index 0, the oldest freed one, is reactivated and the callback fires
            // right away; otherwise the callback fires from the Load callback.
            if (soundList.Count > 0) {
                sound = soundList [0];
                soundList.RemoveAt (0);
                sound.gameObject.SetActive (true);
                sound.freeInPool = false;
                callBack (sound, isLoop);
            } else {
                string resUrl = string.Format("Sound/{0}", soundUrl);
                ResourceManager.Instance.Load(resUrl,
                    (UnityEngine.Object obj, object parms) =>
                    {
                        callBack(InstantiateModel(obj as AudioClip, soundUrl, isDontDestroy), isLoop);
                    }, null, true);
            }
        }

        public void FreeSound(SoundResItem soundObject) {
            // Stops a double free: a second call on the same item would otherwise add it to the
            // list twice.
            if (soundObject.freeInPool) {
                return;
            }

            IList<SoundResItem> freeSounds;
            // An item whose url has no list stays active and is not pooled.
            if (m_pooledObjects.TryGetValue (soundObject.soundUrl, out freeSounds)) {
                freeSounds.Add (soundObject);
                soundObject.freeInPool = true;
                soundObject.gameObject.SetActive (false);
            } 
        }

        public void DestroySound(SoundResItem soundObject) {
            GameObject.Destroy (soundObject.gameObject);
            string resUrl = string.Format("Sound/{0}", soundObject.soundUrl);
            ResourceManager.Instance.Unload(resUrl, true, false);
        }

        private SoundResItem InstantiateModel(AudioClip clip, string soundUrl, bool isDonDestroy = true)
        {
            // Logs whether the decompressed file exists and where the resource is located, then
            // yields null to the caller.
            if (clip == null)
            {
                Debug.LogError("Not Find Sound ===" + soundUrl + " Exists:" + System.IO.File.Exists(Resource.ResourcePath.GetDecompressFilePath(string.Format("Sound/{0}", soundUrl).ToLower())) + ", location:" + Resource.UpdateManager.Instance.GetResLocation(string.Format("Sound/{0}", soundUrl).ToLower()));
                return null;
            }

            // The nested initializer sets clip on the audioSource the constructor already created
            // rather than assigning a new one.
            return new SoundResItem(soundUrl)
            {
                audioSource =
                {
                    clip = clip
                },
                soundPool = this,
                freeInPool = false,
                isDontDestroy = isDonDestroy,
            };
        }
    }
}

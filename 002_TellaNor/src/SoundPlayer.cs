using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Linq.Expressions;
using System.Xml.XPath;
using System.Xml.Schema;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Dugen;

namespace TellaNor
{
	public class SoundPlayer
	{
		static Dictionary<String, SoundFxData>      effectsDictionary = null;
		static List<SoundData>                   finishingEffects = null;
		static ObjectPool<SoundData>             effectsInstances = null;
		static String currentBGM = null;
		static Settings settings = null;
		static bool canPlayBGM = true;
        static float originalBGMVolume = 1.0F;
        static float originalSFXVolume = 1.0F;
		static String previousBGM = null;
        static SongWrapper currentSong = null;
        static bool inited = false;
#if __ANDROID__
        static Android.Content.Res.AssetFileDescriptor currentAfd = null;
        static Android.Media.MediaPlayer mediaPlayer = null;
#endif
        public static void Init()
        {
            if(inited)
            {
                return;
            }
            Logger.Log("SoundPlayer.Init()");
#if __ANDROID__
            if(mediaPlayer == null)
            { 
                mediaPlayer = new Android.Media.MediaPlayer();
            }
#endif
            try
            {
#if __ANDROID__
                mediaPlayer.Reset();
#endif

                canPlayBGM = true;
                if(settings != null)
                {
                    SetBGMVolume(settings.bgmVolume);
                    SetSFXVolume(settings.soundVolume);
                }

                if(currentBGM != null)
                {
                    PlayBGM(currentBGM);
                }
                else
                {
                    if(previousBGM != null)
                    {
                        PlayBGM(previousBGM);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.Init failed: {0}", ex.ToString());
                canPlayBGM = false;
            }
            inited = true;
        }

        public static void DeInit()
        {
            if(!inited)
            {
                return;
            }
            inited = false;

            if(!canPlayBGM)
            {
                return;
            }

            try
            {
                StopBGM();
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.DeInit failed: {0}", ex.ToString());
            }
        }

        public static bool CanShowBGMSettings()
        {
            return canPlayBGM;
        }

        public SoundPlayer(Settings settingsToSet)
        {
            effectsDictionary = new Dictionary<String, SoundFxData>();
            effectsInstances = new ObjectPool<SoundData>(32);
            finishingEffects = new List<SoundData>();
              
            LoadSoundsData();
            UpdateSettings(settingsToSet);
        }

        public static void UpdateSettings(Settings settingsToSet)
        {
            settings = settingsToSet;
            try
            {
                if(canPlayBGM)
                {
                    if(!settings.enableBGM)
                    {
                        StopBGM();
                    }  
                    else
                    {
                        SetBGMVolume(settings.bgmVolume);
                    }
                }
                SetSFXVolume(settings.soundVolume);
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.UpdateSettings failed: {0}", ex.ToString());
            }
        }

        public static void PauseBGM()
        {
            if(!canPlayBGM)
            {
                return;
            }

            try
            {
#if __ANDROID__
                if(mediaPlayer != null)
                {
                    mediaPlayer.Pause();
                }
#endif
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.PauseBGM failed: {0}", ex.ToString());
            }
        }

        public static void StopBGM()
        {
            if(!canPlayBGM)
            {
                return;
            }
            Logger.Log("StopBGM(): current {0}, previous {1}", currentBGM, previousBGM);
            if(currentBGM != null)
            {
                previousBGM = currentBGM;
            }

            currentBGM = null;
            currentSong = null;
            try
            {
#if __ANDROID__
                if(mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    if(currentAfd != null)
                    {
                        currentAfd.Close();
                    }
                    currentAfd = null;
                }
#endif
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.StopBGM failed: {0}", ex.ToString());
            }
        }

        public static void EnableSounds(bool value)
        {
            settings.enableSounds = value;
        }

        public static void PlayPreviousBGM()
        {
            if(previousBGM != null)
            {
                PlayBGM(previousBGM);
            }
        }

        public static bool PlayBGM(String name)
        {
            return PlayBGM(name, true);
        }

        public static bool PlayBGM(String name, bool looping)
        {
            if(name == null)
            {
                return false;
            }
            try
            {
                if(!canPlayBGM)
                {
                    return false;
                }

                if(!settings.enableBGM)
                {
                    return false;
                }

                if(currentBGM == name)
                {
                    return true;
                }

                SoundFxData val = null;
                if(!effectsDictionary.TryGetValue(name, out val))
                {
                    return false;
                }
#if __ANDROID__
                if(mediaPlayer == null)
                {
                    Logger.Log("mediaPlayer is null");
                    return false;
                }
                String path = "Content/" + val.name + ".mp3";

                Android.Content.Res.AssetFileDescriptor afd = IOHelper.OpenFd(path);
                if(afd == null)
                {
                    Logger.Log("Cannot open file {0}", path);
                    return false;
                }
                if(currentBGM != null)
                {
                    StopBGM();
                }
                currentAfd = afd;
                mediaPlayer.Reset();
                mediaPlayer.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
                mediaPlayer.Looping = looping;
                mediaPlayer.Prepare();
                mediaPlayer.Start();
#endif
                if(currentBGM != null)
                {
                    previousBGM = currentBGM;
                }
                currentBGM = name;
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.PlayBGM failed: {0}", ex.ToString());
                return false;
            }
            return true;
        }

        public void ProcessSoundData(XElement elem)
        {
            String name = XMLParser.GetStringValue(elem, "name");
            String fx = XMLParser.GetStringValue(elem, "fx");
            bool preload = XMLParser.GetBoolValue(elem, "preload", true);

            if(fx != null && name != null)
            {
                effectsDictionary.Add(name, new SoundFxData(fx, preload));
            }
        }

        public void LoadSoundsData()
        {
            XDocument doc = XMLParser.OpenXML("Content/data/Sounds.xml");

            IEnumerable<XElement> descendants = doc.Document.Descendants("Sound");
            foreach(XElement sound in descendants)
            {
                ProcessSoundData(sound);
            }
        }

        static SoundEffectWrapper GetSoundEffectFor(String name)
        {
            SoundFxData val = null;
            if(!effectsDictionary.TryGetValue(name, out val))
            {
#if __ANDROID__
                Logger.Log("SoundPLayer: no sound data for {0}", name);
#endif
                return null;
            }
            return ContentProxy.GetSoundEffect(val.name, true);
        }

        public static String GetSoundEffectFile(String name)
        {
            SoundFxData val = null;
            if(!effectsDictionary.TryGetValue(name, out val))
            {
                return null;
            }
            return val.name;
        }

        static void AddEffectInstance(SoundEffectInstance instance, String atEnd)
        {
            SoundData data = new SoundData(instance, atEnd);
            instance.IsLooped = false;
            instance.Play();
            effectsInstances.Add(data);
        }

        public static void Play(String soundName)
        {
            try
            {
                if(!settings.enableSounds)
                {
                    return;
                }

                SoundEffectWrapper wrapper = GetSoundEffectFor(soundName);
                if(wrapper == null)
                {
#if __ANDROID__
                    Logger.Log("SoundPLayer: no sound wrapper for {0}", soundName);
#endif
                    return;
                }
                SoundEffect soundEffect = wrapper.GetSoundEffect();
                SoundEffectInstance instance = soundEffect.CreateInstance();
                AddEffectInstance(instance, null);
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.Play failed: {0}", ex.ToString());
                settings.enableSounds = false;
            }
        }

        public static void Play(String soundName, String atFinish)
        {
            if(!settings.enableSounds)
            {
                return;
            }
            try
            {
                SoundEffectWrapper wrapper = GetSoundEffectFor(soundName);
                if(wrapper == null)
                {
#if __ANDROID__
                    Logger.Log("SoundPLayer: no sound wrapper for {0}", soundName);
#endif
                    return;
                }
                SoundEffect soundEffect = wrapper.GetSoundEffect();

                SoundEffectInstance instance = soundEffect.CreateInstance();
                AddEffectInstance(instance, atFinish);
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.Play failed: {0}", ex.ToString());
                settings.enableSounds = false;
            }
        }

        public static void Update()
        {
            finishingEffects.Clear();
            int effectsSize = effectsInstances.Count();
            SoundData data = default(SoundData);
            for(int i = 0; i < effectsSize; ++i)
            {
                if(effectsInstances.GetIfValid(i, out data) && data.instance != null && (data.instance.State == SoundState.Stopped))
                {
                    if(data.atFinish != null)
                    {
                        finishingEffects.Add(data);
                    }
           
                    effectsInstances.RemoveAtIndex(i);
                }
            }
            foreach(SoundData finished in finishingEffects)
            {
                Play(finished.atFinish);
            }
        }

        public static void Clear()
        {
            if(effectsInstances != null)
            {
                effectsInstances.Clear();
            }
        }

        public static void Stats()
        {
        }

        public static void SetBGMVolume(int value)
        {
            if(!canPlayBGM)
            {
                return;
            }
            try
            {
#if __ANDROID__
                if(mediaPlayer != null)
                {
                    float volume = value / 100.0F;
                    mediaPlayer.SetVolume(volume, volume);
                }
#endif
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.SetBGMVolume failed: {0}", ex.ToString());
            }
        }

        public static void SetSFXVolume(int value)
        {
            try
            {
                SoundEffect.MasterVolume = value / 100.0F;
            }
            catch(Exception ex)
            {
                Logger.Log("SoundPlayer.SetSFXVolume failed: {0}", ex.ToString());
            }
        }

        public static void RequestRequiredAssets()
        {
            foreach(SoundFxData soundFxData in effectsDictionary.Values)
            {
                if(soundFxData.preload)
                {
                    ContentProxy.RequireAsset(soundFxData.name, AssetType.ASSET_SOUNDEFFECT);
                }
            }
        }
	}
}

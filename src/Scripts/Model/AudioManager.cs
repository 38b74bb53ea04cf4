/*
 * Central audio player with a looping music source, a voice source and a pool of eight
 * sound-effect sources, all added to the manager's own object. Init must run before any playback:
 * it creates the sources and seeds default mute flags in saved player data, and
 * LoadAudioOptionData applies the stored flags. Sound clips load through Addressables, and their
 * handles are cached by name until UnloadLoadedSoundHandle releases them. Sources move from the
 * idle queue to the playing list when used, and Update returns them once they stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using F;
using UnityEngine.ResourceManagement.AsyncOperations;

public class AudioManager : F.MonoSingleton<AudioManager>
{
    private AudioSource musicSource;
    private AudioSource voiceSource;

    /// <summary>
    /// Limits simultaneous sound effects; when all sources are busy, a new sound is dropped.
    /// </summary>
    private const int soundConcurrentCount = 8;

    private Queue<AudioSource> soundSourcePool = new Queue<AudioSource>(soundConcurrentCount);
    private List<AudioSource> soundSourcePoolPlaying = new List<AudioSource>(soundConcurrentCount);

    /// <summary>
    /// Loaded sound handles keyed by clip name; an entry is released before it is replaced, or on
    /// unload.
    /// </summary>
    private Dictionary<string, AsyncOperationHandle> soundHandleCache = new Dictionary<string, AsyncOperationHandle>();

    public bool IsSoundMute { get; private set; }
    public bool IsMusicMute { get; private set; }

    public void Init()
    {
        InitComponent();

        InitAudioOptionData();
    }

    void InitComponent()
    {
        this.gameObject.AddComponent<AudioListener>();

        musicSource = this.gameObject.AddComponent<AudioSource>();
        voiceSource = this.gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;

        for (int i = 0; i < soundConcurrentCount; ++i)
        {
            AudioSource _soundSource = this.gameObject.AddComponent<AudioSource>();
            soundSourcePool.Enqueue(_soundSource);
        }
    }

    void InitAudioOptionData()
    {
        // Seeds defaults only when no music flag exists yet, so saved choices survive restarts.
        if (Singleton<DataSaver>.Instance.UnContainsKey("isMusicMute", "player"))
        {
            CreateAudioOptionData();
        }
    }

    public void CreateAudioOptionData()
    {
        Singleton<DataSaver>.Instance.CacheData(false, "isMusicMute", "player");
        Singleton<DataSaver>.Instance.CacheData(false, "isSoundMute", "player");
    }

    public void LoadAudioOptionData()
    {
        IsMusicMute = Singleton<DataSaver>.Instance.FetchBoolData("isMusicMute", "player");
        IsSoundMute = Singleton<DataSaver>.Instance.FetchBoolData("isSoundMute", "player");

        musicSource.mute = IsMusicMute;
        voiceSource.mute = IsSoundMute;
        // Only the idle queue is updated here, whereas SetSound also covers the sources currently
        // playing.
        foreach (var audioSource in soundSourcePool)
        {
            audioSource.mute = IsSoundMute;
        }
    }

    public void playMusic(string musicName, Action<AsyncOperationHandle> onPlayMusic = null)
    {
        if (!string.IsNullOrWhiteSpace(musicName))
        {
            // If the named clip is already assigned, nothing happens, even when it is not playing.
            if (musicSource.clip == null || musicName != musicSource.clip.name)
            {
                AssetLoader.Instance.LoadAssetASyncByAddressable<AudioClip>(musicName, (ac, handle) =>
                {
                    musicSource.clip = ac;
                    musicSource.Play();

                    onPlayMusic?.Invoke(handle);
                });
            }
        }
    }
    public void playSound(string soundName)
    {
        if (!string.IsNullOrWhiteSpace(soundName))
        {
            // Takes an idle pooled source and tracks it as playing; if all eight are busy, the
            // clip is not played.
            Action<AudioClip> playSoundAction = (ac) => {
                AudioSource source = GetIdleAudioSource();
                if (source != null)
                {
                    source.clip = ac;
                    source.Play();

                    soundSourcePoolPlaying.Add(source);
                }
            };
            AsyncOperationHandle handleVisit;
            // A cached, still-valid handle plays immediately with no new load.
            if (soundHandleCache.TryGetValue(soundName, out handleVisit) && handleVisit.IsValid())
            {
                playSoundAction.Invoke(handleVisit.Result as AudioClip);
                return;
            }
            AssetLoader.Instance.LoadAssetASyncByAddressable<AudioClip>(soundName, (ac, handle) =>
            {
                // Overlapping loads of the same name can both complete; the earlier cached handle
                // is released so only the latest is kept.
                if (soundHandleCache.TryGetValue(soundName, out var loadedHandle))
                    AssetLoader.Instance.ReleaseLoadedHandle(loadedHandle);
                soundHandleCache[soundName] = handle;
                playSoundAction.Invoke(ac);
            });
        }
    }
    AudioSource GetIdleAudioSource()
    {
        if (soundSourcePool.Count > 0)
            return soundSourcePool.Dequeue();
        return null;
    }

    public void UnloadLoadedSoundHandle()
    {
        foreach (var handle in soundHandleCache.Values)
        {
            AssetLoader.Instance.ReleaseLoadedHandle(handle);
        }
        soundHandleCache.Clear();
    }

    public void playVoice(string voiceName)
    {
        // Voices play through the same pooled sources as effects, not voiceSource. Stopping all
        // effects first frees a source for the voice.
        StopOtherSound();
        playSound(voiceName);
    }

    void StopOtherSound()
    {
        for (int i = soundSourcePoolPlaying.Count - 1; i >= 0; --i)
        {
            AudioSource source = soundSourcePoolPlaying[i];
            source.Stop();
            soundSourcePool.Enqueue(source);
        }
        soundSourcePoolPlaying.Clear();
    }
    public void SetSound(bool isMute)
    {
        // Persists the flag immediately through Flush, then applies it to the idle, playing and
        // voice sources.
        Singleton<DataSaver>.Instance.CacheData(isMute, "isSoundMute", "player");
        Singleton<DataSaver>.Instance.Flush();

        IsSoundMute = isMute;
        foreach (var audioSource in soundSourcePool)
        {
            audioSource.mute = isMute;
        }
        foreach (var audioSource in soundSourcePoolPlaying)
        {
            audioSource.mute = isMute;
        }
        voiceSource.mute = isMute;
    }
    public void SetMusic(bool isMute)
    {
        Singleton<DataSaver>.Instance.CacheData(isMute, "isMusicMute", "player");
        Singleton<DataSaver>.Instance.Flush();

        IsMusicMute = isMute;
        musicSource.mute = isMute;
    }
    void Update()
    {
        if (soundSourcePoolPlaying.Count > 0)
        {
            // Iterates backward so that RemoveAt does not shift entries that are still to be
            // checked.
            for (int i = soundSourcePoolPlaying.Count - 1; i >= 0; --i)
            {
                if (!soundSourcePoolPlaying[i].isPlaying)
                {
                    soundSourcePool.Enqueue(soundSourcePoolPlaying[i]);
                    soundSourcePoolPlaying.RemoveAt(i);
                }
            }
            
        }
    }

}

/*
 * Handles the game's audio through a singleton that is found in the scene on first access. It owns
 * a pool of sound players for one-shot effects, a music player that steps through a track list,
 * and a looping ambient player. Init builds the pool when it is empty, applies the volumes and
 * makes every click play a tap effect. Restore loads saved volumes and marks the manager
 * initialized, which lets Store save them, then starts landscape ambient and music. The volume
 * setters clamp to 0..1 and push the value to the players.
 */
using DG.Tweening;
using Drameren;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class SoundManager : MonoBehaviour, IStorable
{
    public enum AmbientTypes
    {
        City = 1,
        Landscape = 2,
    }
    public SoundPlayer m_musicSource;
    public SoundPlayer m_ambientSource;
    public int m_playersPoolSize = 10;
    public List<SoundPlayer> m_audioSources;
    public List<AudioClip> m_sfxTracks;
    public List<AudioClip> m_ambientTracks;
    public List<AudioClip> m_musicTracks;

    private List<AudioClip> m_currentMusicTracks;
    private AudioClip m_currentAmbientTrack;
    /// <summary>
    /// Zero matches neither enum member, so the first SetAmbient call with City or Landscape always
    /// goes ahead.
    /// </summary>
    private AmbientTypes m_ambientType = 0;
    [SerializeField] private float m_fadeInOutTime = 1f;
    private float m_nextSoundVolume;

    private float m_soundsVolume = 0.5f;
    private float m_musicVolume = 0.1f;
    private bool m_initialized = false;

    private static SoundManager m_instance = null;
    public static SoundManager Instance
    {
        get
        {
            // On first access the scene is searched, and a found manager is moved under
            // GameManager and initialized. If none exists, an error is logged and null is
            // returned.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;

                if (m_instance != null)
                {
                    m_instance.transform.parent = GameManager.Instance.transform;
                    m_instance.transform.localPosition = Vector3.zero;
                    m_instance.Init();
                }
                else { Debug.LogError("Cannot create SoundManager Instance"); }
            }

            return m_instance;
        }
    }

    public float SoundsVolume
    {
        get
        {
            return m_soundsVolume;
        }
        set
        {
            m_soundsVolume = Mathf.Clamp01(value);
            SetSoundsVolume(m_soundsVolume);
        }
    }

    public float MusicVolume
    {
        get
        {
            return m_musicVolume;
        }
        set
        {
            m_musicVolume = Mathf.Clamp01(value);
            SetMusicVolume(m_musicVolume);
        }
    }

    public void Init()
    {
        if (!Application.isPlaying) { return; }

        gameObject.name = "SoundManager";

        // The pool is built only when the serialized list is empty, with m_playersPoolSize (10 by
        // default) prefab copies created as children.
        if (m_audioSources.Count == 0)
        {
            GameObject prefab = DynamicContentProvider.Load("Prefabs/SoundPlayer") as GameObject;

            for (int i = 0; i < m_playersPoolSize; ++i)
            {
                GameObject obj = Tools.Instantiate(prefab, gameObject);
                obj.name = "SoundPlayer" + i.ToString();
                SoundPlayer player = obj.GetComponent<SoundPlayer>();
                m_audioSources.Add(player);
            }
        }

        // Assigning through the properties clamps the values and pushes them to the players. The
        // music setter may already start PlayMusic here when the volume is above zero and nothing
        // is playing.
        MusicVolume = m_musicVolume;
        SoundsVolume = m_soundsVolume;

        m_nextSoundVolume = SoundsVolume;

        m_musicSource.Volume = MusicVolume;
        m_ambientSource.Volume = SoundsVolume;

        InputController.Instance.OnClick += PlayTapSound;
    }

    void PlayTapSound(Vector3 pos)
    {
        PlaySound("sfx_024");
    }

    public void PlayMusic()
    {
        if (m_musicTracks.Count == 0)
            return;

        m_currentMusicTracks = m_musicTracks;

        // Only the first track is picked at random; OnMusicTrackComplete then moves through the
        // list in order.
        m_musicSource.SoundClip = m_currentMusicTracks[UnityEngine.Random.Range(0, m_currentMusicTracks.Count)];
        m_musicSource.StopAllCoroutines();
        m_musicSource.Play(m_fadeInOutTime);
        // Removing the handler before adding it keeps a single subscription, however often
        // PlayMusic runs.
        m_musicSource.OnFinishedPlaying -= OnMusicTrackComplete;
        m_musicSource.OnFinishedPlaying += OnMusicTrackComplete;
    }

    public void SetAmbient(AmbientTypes ambientType)
    {
        // Asking for the type already set does nothing, so the current ambient loop is not faded
        // and restarted.
        if (ambientType == m_ambientType) return;
        m_ambientType = ambientType;

        StartCoroutine(LoadAmbientPlaylist(ambientType));
    }

    private IEnumerator LoadAmbientPlaylist(AmbientTypes ambientType)
    {
        bool waitForMusicStop = false;
        if (m_ambientSource.isPlaying)
        {
            m_ambientSource.Stop(m_fadeInOutTime);
            waitForMusicStop = true;
        }

        // Waiting for the fade-out lets the old clip finish fading before the new one replaces it.
        if (waitForMusicStop)
        {
            yield return new WaitForSeconds(m_fadeInOutTime);
        }

        switch (ambientType)
        {
            case AmbientTypes.City:
                // Find returns the first clip whose name contains the text, or null if none does.
                m_currentAmbientTrack = m_ambientTracks.Find(clip => clip.name.Contains("tc_amb_city"));
                break;
            case AmbientTypes.Landscape:
                m_currentAmbientTrack = m_ambientTracks.Find(clip => clip.name.Contains("tc_amb_map"));
                break;
        }

        m_ambientSource.SoundClip = m_currentAmbientTrack;
        m_ambientSource.loop = true;
        m_ambientSource.Play(m_fadeInOutTime);
    }


    private void PlayMusicTrack(AudioClip audioTrack, float fadeInOutTime)
    {
        if (audioTrack == null) return;
        m_musicSource.SoundClip = audioTrack;
        m_musicSource.loop = false;
        m_musicSource.Play(fadeInOutTime);
    }

    private void OnMusicTrackComplete(SoundPlayer soundPlayer)
    {
        // IndexOf gives -1 for a clip not in the list, and -1 is below Count-1, so index 0 plays.
        // With 3 tracks, finishing index 2 wraps to the first track through FirstOrDefault.
        int currentTrackIndex = m_currentMusicTracks.IndexOf(soundPlayer.SoundClip);
        if (currentTrackIndex < m_currentMusicTracks.Count - 1)
        {
            soundPlayer.SoundClip = m_currentMusicTracks[currentTrackIndex + 1];
            soundPlayer.Play(m_fadeInOutTime);
        }
        else
        {
            soundPlayer.SoundClip = m_currentMusicTracks.FirstOrDefault();
            soundPlayer.Play(m_fadeInOutTime);
        }
    }

    private void StopMusic()
    {
        m_musicSource.Stop(0);
        m_ambientSource.Stop(0);
    }

    public void PlaySound(string name, float volume)
    {
        // The pending volume is scaled by the caller's factor. For example, SoundsVolume 0.5 times
        // 0.4 gives 0.2 for this sound.
        m_nextSoundVolume *= volume;
        PlaySound(name);
    }

    public void PlaySound(string name)
    {
        AudioClip clip = FindAudioClip(name);
        if (clip == null) return;

        // A clip that is already sounding on any pooled player is not started a second time.
        if (IsAudioClipPlaying(clip)) return;

        SoundPlayer soundPlayer = FindFreeSoundPlayer();

        // When every pooled player is busy, the sound is dropped.
        if (soundPlayer == null) return;

        soundPlayer.SoundClip = clip;
        soundPlayer.Play(0f);

        m_nextSoundVolume = SoundsVolume;
    }

    private AudioClip FindAudioClip(string name)
    {
        if (m_sfxTracks != null)
        {
            for (int i = 0; i < m_sfxTracks.Count; ++i)
            {
                // The scan is linear and needs an exact name match; the first match wins, and null
                // entries are skipped.
                if (m_sfxTracks[i] != null && m_sfxTracks[i].name == name)
                {
                    return m_sfxTracks[i];
                }
            }
        }

        return null;
    }

    private bool IsAudioClipPlaying(AudioClip clip)
    {
        for (int i = 0; i < m_audioSources.Count; ++i)
        {
            if (m_audioSources[i] != null && m_audioSources[i].isPlaying && m_audioSources[i].SoundClip == clip)
            {
                return true;
            }
        }

        return false;
    }

    private SoundPlayer FindFreeSoundPlayer()
    {
        for (int i = 0; i < m_audioSources.Count; ++i)
        {
            if (m_audioSources[i] != null && !m_audioSources[i].isPlaying)
            {
                return m_audioSources[i];
            }
        }

        return null;
    }

    private void SetMusicVolume(float newVolume)
    {
        m_musicSource.Volume = newVolume;
        // A volume above zero starts music if the music player is idle, so turning music up from
        // silence resumes playback.
        if (newVolume > 0 && !m_musicSource.isPlaying)
        {
            PlayMusic();
        }
    }

    private void SetSoundsVolume(float newVolume)
    {
        foreach (SoundPlayer soundPlayer in m_audioSources)
        {
            soundPlayer.Volume = newVolume;
        }

        m_ambientSource.Volume = newVolume;
    }

    public void Store(Dictionary<string, object> gameData)
    {
        // Nothing is written until Restore has set m_initialized, so default values are never
        // saved over stored ones.
        if (gameData is null || !m_initialized)
            return;

        gameData["music_volume"] = m_musicVolume;
        gameData["sound_volume"] = m_soundsVolume;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData is null)
        {
            // A null dictionary is treated as empty, so the defaults of 0.1 for music and 0.5 for
            // sounds apply.
            gameData = new Dictionary<string, object>();
        }

        m_musicVolume = gameData.GetFloat("music_volume", 0.1f);
        m_soundsVolume = gameData.GetFloat("sound_volume", 0.5f);

        // The setters re-apply the loaded values to the players, and the music setter may start
        // music before PlayMusic below.
        MusicVolume = m_musicVolume;
        SoundsVolume = m_soundsVolume;
        m_initialized = true;

        SetAmbient(AmbientTypes.Landscape);
        PlayMusic();

        return true;
    }
}

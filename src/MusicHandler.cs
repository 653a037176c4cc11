/*
 * Keeps one persistent audio player across scenes. The first instance becomes currentHandler and
 * survives scene loads, and later copies destroy themselves. Sound effects go through a pool of
 * AudioSources on the SoundPlayer child, while music plays on musicSource; both follow the
 * session's on/off and volume settings. FadeOut and FadeIn are coroutines that work on any
 * AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicHandler : MonoBehaviour
{
    public static MusicHandler currentHandler;
    Session session;
    public AudioSource musicSource;
    [HideInInspector]
    public AudioSource[] sfxSource;
    public void PlayRandomizedAudio(AudioClip[] clips, float lowPitchRange = 1, float highPitchRange = 1, float volume = 1)
    {
        if (clips.Length != 0)
        {
            // The integer Random.Range excludes its maximum, so any index from 0 to Length-1 can
            // be chosen.
            int rand = Random.Range(0, clips.Length);

            PlayAudio(clips[rand], lowPitchRange, highPitchRange, volume);
        }
        else
            Debug.Log("Audio not found");
    }

    public void PlayAudio(AudioClip clip, float lowPitchRange = 1, float highPitchRange = 1, float volume = 1, bool restart = true, bool looping = false)
    {
        if (!session.settings.soundOn)
            return;

        // The default range of 1 to 1 gives pitch 1.
        float pitch = Random.Range(lowPitchRange, highPitchRange);
        int targetAudio = 0;
        // With restart false, a clip already playing on some source is not started again.
        if (!restart)
            for (int k = 0; k < sfxSource.Length; k++)
            {
                if (sfxSource[k].clip == clip && sfxSource[k].isPlaying)
                {
                    targetAudio = -1;
                    break;
                }
            }

        if (targetAudio != -1)
        {

            // Takes the first idle source, or the first already holding this clip, which restarts
            // it. If every source plays another clip, targetAudio stays 0 and the first source is
            // taken over.
            for (int k = 0; k < sfxSource.Length; k++)
            {
                if (!sfxSource[k].isPlaying || sfxSource[k].clip == clip)
                {
                    targetAudio = k;
                    break;
                }
            }
            sfxSource[targetAudio].pitch = pitch;
            // 90 to 100% of volume times the sound setting; for example, 0.5 at a setting of 0.8
            // gives 0.36 to 0.4.
            sfxSource[targetAudio].volume = Random.Range(0.9f, 1.0f) * volume * session.settings.soundVolume;
            sfxSource[targetAudio].clip = clip;
            sfxSource[targetAudio].Play();
            sfxSource[targetAudio].loop = looping;
        }
    }

    public static void RefreshMusicSounds()
    {
        if (currentHandler != null)
            currentHandler.ReadjustMusicSounds();
    }

    public void PlayMusic(AudioClip musicClip, float sound = 1.0f, bool looping = true)
    {
        // When music is on, ReadjustMusicSounds below replaces this volume with the setting.
        musicSource.volume = sound;
        musicSource.loop = looping;
        // The same clip keeps playing from where it is rather than restarting.
        if (musicSource.clip != musicClip)
        {
            musicSource.clip = musicClip;
            musicSource.Play();
        }
        ReadjustMusicSounds();
        // The given volume scales the music setting, as PlayAudio's volume scales the sound setting.
        if (session.settings.musicOn)
            musicSource.volume *= sound;
    }

    public void ReadjustMusicSounds()
    {
        musicSource.mute = !session.settings.musicOn;

        if (session.settings.musicOn)
        {
            // This and the loop below overwrite any volume set earlier, including PlayAudio's
            // randomized per-source volumes.
            musicSource.volume = session.settings.musicVolume;
        }
        for (int k = 0; k < sfxSource.Length; k++)
        {
            sfxSource[k].mute = !session.settings.soundOn;

            if (session.settings.soundOn)
            {
                sfxSource[k].volume = session.settings.soundVolume;
            }
        }
    }


    void Awake()
    {
        if (currentHandler == null)
        {
            session = Session.getInstance();
            currentHandler = this;
            DontDestroyOnLoad(gameObject);

            // Each AudioSource component on the SoundPlayer child is one pool slot.
            sfxSource = transform.Find("SoundPlayer").GetComponents<AudioSource>();
            ReadjustMusicSounds();
        }
        else
        {
            // A handler from a later scene destroys itself and leaves the first one in place.
            Destroy(gameObject);
            return;
        }
    }
    public static IEnumerator FadeOut(AudioSource audioSource, float fadeTime = 1f, bool pause = true)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            // Volume drops by startVolume every fadeTime seconds of real time; from 1 over 1 s
            // that is about 0.017 per frame at 60 fps.
            audioSource.volume -= startVolume * Time.unscaledDeltaTime / fadeTime;

            yield return null;
        }
        if (pause)
            audioSource.Pause();
        else
            audioSource.Stop();
        // Restored after pausing or stopping, so the next play starts at the old level.
        audioSource.volume = startVolume;

    }

    public static IEnumerator FadeIn(AudioSource audioSource, float fadeTime, bool unpause = true)
    {
        float startVolume = audioSource.volume;
        audioSource.volume = 0;

        if (unpause)
            audioSource.UnPause();
        else
            audioSource.Play();
        // Ramps back to the volume held on entry. The last step can overshoot, so it is set
        // exactly afterward.
        while (audioSource.volume < startVolume)
        {
            audioSource.volume += startVolume * Time.unscaledDeltaTime / fadeTime;

            yield return null;
        }
        audioSource.volume = startVolume;

    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Holds the game's audio clips and forwards playback to MusicHandler's shared instance. The first
 * MusicHolder becomes the static instance; later ones leave it in place.
 */
using UnityEngine;

public class MusicHolder : MonoBehaviour
{
    public AudioClip[] battleThemes;
    public AudioClip finalBattleTheme;
    public AudioClip mainMenuTheme;
    public AudioClip confirmSound;
    public AudioClip cancelSound;
    public AudioClip battleStart;

    public AudioClip[] enemyImpacts;
    public AudioClip[] playerImpacts;

    public static MusicHolder instance;
    void Awake()
    {
        if (instance == null)
            instance = this;
    }
    public void PlayRandomSoundtrack(float fadeInSpeed = 4.0f)
    {
        // Any battle theme can be picked, since the integer maximum is exclusive. PlayMusic sets
        // the volume first. FadeIn with false then plays the source from the start at volume 0 and
        // ramps back to that volume.
        MusicHandler.currentHandler.PlayMusic(battleThemes[Random.Range(0, battleThemes.Length)]);
        // fadeInSpeed is passed as the fade duration in seconds, 4 by default.
        StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, fadeInSpeed, false));
    }

    public void PlayMusic(AudioClip clip, float fadeInSpeed = 4.0f)
    {
        MusicHandler.currentHandler.PlayMusic(clip);
        StartCoroutine(MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, fadeInSpeed, false));
    }
    public void PlayButtonConfirm()
    {
        MusicHandler.currentHandler.PlayAudio(confirmSound);
    }
    public void PlayButtonCancel()
    {
        MusicHandler.currentHandler.PlayAudio(cancelSound);
    }
}

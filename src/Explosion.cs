/*
 * A pooled explosion that resets its scale and sound flag on every enable. On its first Update
 * with clips assigned, it plays one random clip through MusicHandler, passing its x scale, at
 * least 0.05, as the last argument. ReturnToPool hands it back to IxnenexPoolManager.
 */
using System;
using UnityEngine;


public class Explosion : MonoBehaviour
{
    private bool explosionSoundPlayed;

    public AudioClip[] explosionSounds;

    private void Awake()
    {
        explosionSoundPlayed = false;
    }

    public void Init()
    {
        transform.localScale = Vector3.one;
        explosionSoundPlayed = false;
    }

    public void OnEnable()
    {
        Init();
    }

    private void Update()
    {
        if (!explosionSoundPlayed)
        {
            if (explosionSounds != null && explosionSounds.Length > 0)
            {
                explosionSoundPlayed = true;
                MusicHandler.currentHandler.PlayAudio(explosionSounds[UnityEngine.Random.Range(0, explosionSounds.Length)], 0.9f, 1f, Mathf.Max(0.05f, transform.localScale.x));
            }
        }
    }

    public void ReturnToPool()
    {
        IxnenexPoolManager.Return(gameObject);
    }
}

/*
 * Cycles the sprites of sequence on the required SpriteRenderer using scaled time, so it pauses
 * when timeScale is zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SpriteRenderer))]
public class SimpleSpriteRendererAnimator : MonoBehaviour
{
    public Sprite[] sequence;
    public int index;
    public float frameTime = 0.2f;
    public float delay;
    public float delayMax;
    private float currentTime;
    private float currentDelay;
    private SpriteRenderer targetRenderer;

    private void Start()
    {
        targetRenderer = this.GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        currentTime += Time.deltaTime;
        if (currentTime > frameTime + currentDelay)
        {
            index++;
            if (index >= sequence.Length)
            {
                index = 0;
                // A zero delay turns off the pause after each loop, even if delayMax is set;
                // otherwise the first frame after a wrap is held for frameTime plus a random
                // delay, e.g. 0.2 and 1 to 3 give 1.2 to 3.2 s.
                if(delay != 0)
                {
                    currentDelay = UnityEngine.Random.Range(delay, delayMax);
                } else
                {
                    currentDelay = 0;
                }
                
            }
            else
            {
                currentDelay = 0;
            }
            targetRenderer.sprite = sequence[index];
            currentTime = 0;
        }
    }
}

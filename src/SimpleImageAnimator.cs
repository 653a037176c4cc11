/*
 * Cycles the sprites of sequence on the required Image using unscaled time, so it keeps running
 * when timeScale is zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SimpleImageAnimator : MonoBehaviour
{
    public Sprite[] sequence;
    public int index;
    public float frameTime = 0.2f;
    public float delay;
    public float delayMax;
    private float currentTime;
    private float currentDelay;
    private Image targetImage;

    private void Start()
    {
        targetImage = this.GetComponent<Image>();
    }

    private void Update()
    {
        currentTime += Time.unscaledDeltaTime;
        // After a wrap to the first frame, that frame is held for frameTime plus a random delay
        // between delay and delayMax; for example, 0.2, 1 and 3 hold it from 1.2 to 3.2 s.
        if (currentTime > frameTime + currentDelay)
        {
            // The index advances before the sprite is set, so the first frame shown is the one
            // after the starting index.
            index++;
            if (index >= sequence.Length)
            {
                index = 0;
                currentDelay = UnityEngine.Random.Range(delay, delayMax);
            }
            else
            {
                currentDelay = 0;
            }
            targetImage.sprite = sequence[index];
            currentTime = 0;
        }
    }
}

/*
 * Cycles an Image's sprite through a sprite array, one frame per animTime seconds, using scaled or
 * unscaled time. OnEnable picks the starting frame and phase, Update advances the timer and the
 * frame, and Restart reactivates the object and rewinds to the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedImage : MonoBehaviour {

    public Sprite[] animationParts;
    public float animTime;
    public bool loop = true;

    private int index;

    private Image targetImage;
    private float time;

    public bool shuffle;
    public bool unscaledTime;

    void OnEnable() {

        if(targetImage==null) targetImage = GetComponent<Image>();

        if(shuffle) {
            // The int overload of Random.Range excludes its upper bound, so the index is always a
            // valid sprite; the timer also starts partway through an interval.
            index = Random.Range(0, animationParts.Length);
            time = Random.Range(0.0f, animTime);
        } else {
            index = 0;
            time = 0;
        }

        targetImage.sprite = animationParts[index];

    }

	// Update is called once per frame
	void Update () {

        if (unscaledTime) time += Time.unscaledDeltaTime;
        else time += Time.deltaTime;
        // The timer resets to zero instead of subtracting animTime, so any leftover time is
        // dropped. Without loop, index moves past the end and the last sprite stays on screen.
        if(time>animTime) {
            time = 0;
            index++;
            if(index>=animationParts.Length) {
                if (loop) {
                    index = 0;
                    targetImage.sprite = animationParts[index];
                }
            }
            else targetImage.sprite = animationParts[index];
        }

	}

    public void Restart() {

        gameObject.SetActive(true);
        index = 0;
        time = 0;
        targetImage.sprite = animationParts[index];

    }

}

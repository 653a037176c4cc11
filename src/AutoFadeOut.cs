/*
 * Fades a black Image from transparent to opaque over fadeTime seconds of unscaled time each time
 * the object is enabled, then holds it fully black.
 */
using UnityEngine;
using UnityEngine.UI;
public class AutoFadeOut : MonoBehaviour
{
    [HideInInspector]
    private Image activeImage;
    public float fadeTime = 0.25f;

    public float lifeTime = 0;
    void Awake()
    {
       
    }

    // Start is called before the first frame update
    void Start()
    {
      
    }

    private void OnEnable()
    {
        activeImage = GetComponent<Image>();
        // Resetting here restarts the fade on every enable, not only the first.
        lifeTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (lifeTime < fadeTime)
        {
            activeImage.color = new Color(0, 0, 0, Mathf.SmoothStep(0, 1, lifeTime / fadeTime));
            // Unscaled time keeps the fade running when timeScale is zero.
            lifeTime += Time.unscaledDeltaTime;
            if (lifeTime > fadeTime)
            {
                // The last eased alpha came from a lifeTime below fadeTime and so is under 1; this
                // sets it fully opaque.
                activeImage.color = new Color(0, 0, 0, 1);
            }
        }
    }
}

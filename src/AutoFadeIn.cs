/*
 * Fades a black Image from opaque to transparent over fadeTime seconds of scaled time, then
 * deactivates its GameObject. While the level manager reports a pause, the image is kept fully
 * transparent and lifeTime does not advance.
 */
using UnityEngine;
using UnityEngine.UI;
public class AutoFadeIn : MonoBehaviour
{
    public Image activeImage;
    public float fadeTime = 0.25f;

    public float lifeTime = 0;

    Color pausedColor = new Color(0, 0, 0, 0);
    void Awake()
    {
        activeImage = GetComponent<Image>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (MasterLevelManager.activeManager.paused)
        {
            activeImage.color = pausedColor;
            return;
        }
        // Alpha goes from 1 to 0 as lifeTime goes from 0 to fadeTime, for example 0.5 at half of
        // fadeTime.
        activeImage.color = new Color(0, 0, 0, Mathf.SmoothStep(1, 0, lifeTime / fadeTime));
        lifeTime += Time.deltaTime;
        if (lifeTime > fadeTime)
        {
            this.gameObject.SetActive(false);
        }
    }
}

/*
 * Each frame copies activeRenderer's current sprite into the UI activeImage, so a SpriteRenderer
 * animation shows in UI; Activate and Deactivate toggle the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAnimation : MonoBehaviour
{
    public Image activeImage;
    public SpriteRenderer activeRenderer;

    private void Update()
    {
        activeImage.sprite = activeRenderer.sprite;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}

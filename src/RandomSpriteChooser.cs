/*
 * On each enable, picks a random sprite and, if a circle collider is set, sets its radius to half
 * the sprite's width in world units.
 */
using System;
using UnityEngine;

public class RandomSpriteChooser : MonoBehaviour
{
    public Sprite[] availableSprites;
    public SpriteRenderer sr;
    public CircleCollider2D currentCollider;

    private void OnEnable()
    {
        sr.sprite = availableSprites[UnityEngine.Random.Range(0, availableSprites.Length)];
        if (currentCollider != null)
        {
            Vector2 size = sr.sprite.bounds.size;
            currentCollider.radius = size.x / 2;
        }
    }
}

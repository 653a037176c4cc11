/*
 * Pooled background object that picks a random variation on each enable, moves by that variation's
 * speeds every frame and returns to the pool once it is out of range and off screen.
 */
using System;
using UnityEngine;

public class MovableBgObject : MonoBehaviour {
    private int activeIdx;
    public SpriteRenderer sr;
    public float additionalTime;
    [Serializable]
    public struct BgObjectDescriptor {
        public Sprite sprite;
        public BasicAnimation possibleAnimation;
        public float xSpeed;
        public float ySpeed;
    }
    public MovableBgObject.BgObjectDescriptor[] possibleVariations;

    public void OnEnable() {
        // Re-rolled on every enable, so a reused pooled object can get a different sprite and
        // speed.
        this.activeIdx = UnityEngine.Random.Range(0, this.possibleVariations.Length);
        sr.sprite = this.possibleVariations[activeIdx].sprite;
        if (this.possibleVariations[activeIdx].possibleAnimation != null)
            this.possibleVariations[activeIdx].possibleAnimation.enabled = true;
    }

    public void OnDisable() {
        if (this.possibleVariations[activeIdx].possibleAnimation != null)
            this.possibleVariations[activeIdx].possibleAnimation.enabled = false;
    }

    public void Update() {
        // The speeds are subtracted, so a positive xSpeed moves the object left and a positive
        // ySpeed moves it down.
        base.transform.position -= new Vector3(this.possibleVariations[activeIdx].xSpeed * Time.deltaTime, this.possibleVariations[activeIdx].ySpeed * Time.deltaTime);
        if (base.transform.position.x < -350 || base.transform.position.y < -170f || base.transform.position.y > 170f) {
            // The object returns to the pool only when it is both out of range and not rendered by
            // any camera.
            if(!sr.isVisible)
                IxnenexPoolManager.Return(base.gameObject);
        }
    }
}

/*
 * Grows its parent in over 0.75 s on enable, moves it 50 units/s along x while spinning, shrinks
 * it from 7 s and returns it to the pool after 8 s.
 */
using UnityEngine;
public class FifthShipShield : MonoBehaviour
{
    float lifetime;
    void OnEnable()
    {
        lifetime = 0;
        this.transform.parent.localScale = Vector3.zero;
        StartCoroutine(UIUtil.Rescale(this.transform.parent.gameObject, Vector3.one, 0.75f));
    }
    void Start()
    {

    }

    void Update()
    {

        this.transform.parent.Translate(50 * Time.deltaTime, 0, 0);
        this.transform.Rotate(0, 0, 25 * Time.deltaTime);
        lifetime += Time.deltaTime;

        // True only on the frame where lifetime crosses 7, so the shrink starts once.
        if (lifetime > 7 && lifetime - Time.deltaTime <= 7)
            StartCoroutine(UIUtil.Rescale(this.transform.parent.gameObject, Vector3.zero, 0.9f));

        if (lifetime > 8)
            IxnenexPoolManager.Return(this.transform.parent.gameObject);

    }
}

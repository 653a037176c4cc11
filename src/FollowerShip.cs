/*
 * Makes an object trail a target with a fixed offset plus a looping bob, and falls back to a
 * backup target when the main one is gone or inactive. RegisterTarget must run before Start, since
 * Refresh reads target to capture the offset.
 */
using UnityEngine;

public class FollowerShip : MonoBehaviour
{
    private Transform target;
    private Transform backupTarget;
    Vector3 initialDifference;
    float lifeTime;
    Vector3 velocity = Vector3.zero;
    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        Refresh();
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime += Time.deltaTime;

        if (target == null || target.transform == null || !target.gameObject.activeInHierarchy)
            target = backupTarget;

        this.transform.position = Vector3.SmoothDamp(this.transform.position, target.position - initialDifference + new Vector3(2 * Mathf.Sin(lifeTime * 2),
        2 * Mathf.Cos(lifeTime * 4)), ref velocity, 0.025f);
    }

    public void Refresh()
    {
        initialDifference = target.position - this.transform.position;
        // Adds 10 to 19 whole seconds, so followers bob out of phase.
        lifeTime += UnityEngine.Random.Range(10, 20);
    }

    public void RegisterTarget(Transform _mainTarget, Transform _backupTarget = null)
    {
        target = _mainTarget;
        backupTarget = _backupTarget;
    }


}

/*
 * Offsets the position by a wobble vector in Update and removes it again in OnRenderObject, so the
 * wiggle shows without adding up over frames. The random start time from OnEnable keeps copies out
 * of phase.
 */
using UnityEngine;

public class HorizontalWiggle : MonoBehaviour
{
    public float horizontalShift = 2f;
    public float verticalShift = 0f;
    public float wiggleSpeed = 1f;

    private float lifeTime = 0f;

    public float maxRandomValue = 0f;
    public bool independentFromDirection;
    Vector3 artisticShiftVector;

    void OnEnable()
    {
        lifeTime = Random.Range(0f, maxRandomValue);
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime += Time.deltaTime;
        if (independentFromDirection)
        {
            // x uses a sine at 2× and y a cosine at 3× wiggleSpeed. At speed 1 they repeat every π
            // s and about every 2.09 s.
            artisticShiftVector = new Vector3(horizontalShift * Mathf.Sin(lifeTime * 2f * wiggleSpeed), verticalShift * Mathf.Cos(lifeTime * 3f * wiggleSpeed));
        } else
        {
            transform.Translate(-artisticShiftVector);
        }
        transform.position += artisticShiftVector;

    }

    void OnRenderObject()
    {
        if (independentFromDirection) {
            transform.position -= artisticShiftVector;
        } else
        {
            transform.Translate(-artisticShiftVector);
        }
        
    }
}

/*
 * Shows an arrow at the screen edge that points toward a target lying outside the camera view.
 * Awake spawns the arrow prefab as a child and, if it has a SpriteRenderer, takes this object as
 * the default target. Init either reuses that target or sets a new one. Each Update maps the
 * target into viewport space and hides the arrow while the target is on screen. Otherwise it
 * clamps the arrow to the edge, picks a rotation, converts back to world space and scales the
 * arrow by distance. If the target is gone, the object deactivates itself.
 */
using UnityEngine;

public class EnemyArrowWarning : MonoBehaviour
{
    public GameObject arrowPrefab;
    private SpriteRenderer arrowRenderer;
    private GameObject arrow;
    private bool isActive;
    private bool isVisible;
    private Transform arrowTransform;
    private Transform target;
    private Camera cam;
    private Vector3 screenPos;
    private Vector2 destWorld;
    private Vector3 distanceScale;
    /// <summary>
    /// The arrow shrinks from MAX_SCALE when near toward MIN_SCALE when far.
    /// </summary>
    private static readonly Vector3 MIN_SCALE = new Vector3(0.3f,0.3f,0.3f);
    private static readonly Vector3 MAX_SCALE = new Vector3(1f, 1f, 1f);
    private float angle;
    /// <summary>
    /// NaN equals no angle, so the first Update always applies a rotation.
    /// </summary>
    private float previousAngle = float.NaN;
    private float sqrDistance;
    private bool awakened;
    /// <summary>
    /// Both limits are compared with squared distances, so no square root is taken.
    /// </summary>
    private const float sqrMaxDistance = 2500f;
    private const float sqrMinDistance = 16;
    private const float cornerView = 0.02f;

    void Awake()
    {
        arrow = Instantiate<GameObject>(arrowPrefab, gameObject.transform);
        arrowRenderer = arrow.GetComponentInChildren<SpriteRenderer>();
        if (arrowRenderer != null)
        {
            arrowTransform = arrow.transform;
            target = this.gameObject.transform;
            cam = Camera.main;
        }
        else
        {
            target = null;
            isActive = false;
            // Without a SpriteRenderer the arrow stays inactive, and both Init overloads return
            // early.
            isVisible = isActive;
        }
        awakened = true;
    }

    public void Init()
    {
        // Does nothing before Awake has run.
        if(arrowRenderer == null || !awakened)
        {
            return;
        }
        // Uses the target set in Awake, this object's own transform.
        isActive = target != null;
        isVisible = isActive;
        arrowRenderer.enabled = isVisible;
    }

    public void Init(Transform target)
    {
        if (arrowRenderer == null)
        {
            return;
        }
        this.target = target;
        // A null target switches the arrow off.
        isActive = target != null;
        isVisible = isActive;
        arrowRenderer.enabled = isVisible;
    }

    void Update()
    {
        
        if (isActive)
        {
            if (target == null)
            {
                isActive = false;
                this.gameObject.SetActive(false);
                return;
            }
                
            // Checked every frame, also while the arrow hides, so it shows again once the target
            // leaves the view.
            {
                // Viewport coordinates run from 0 to 1 across the visible screen.
                screenPos = cam.WorldToViewportPoint(target.position);
                if(screenPos.x >= 0 && screenPos.x <= 1 && screenPos.y >= 0 && screenPos.y <= 1)
                {
                    arrowRenderer.enabled = false;
                    isVisible = false;
                    return;
                }

                angle = 0;

                // Above the view the arrow points up (90) and below it points down (-90). Beside
                // the view, y is kept.
                if(screenPos.y > 1)
                {
                    destWorld.y = 1;
                    angle = 90;
                } else if (screenPos.y < 0)
                {
                    angle = -90;
                    destWorld.y = 0;
                } else
                {
                    destWorld.y = screenPos.y;
                }

                if (screenPos.x > 1)
                {
                    destWorld.x = 1;
                } else if (screenPos.x < 0)
                {
                    destWorld.x = 0;
                    // Left gives 180 only when no vertical direction was set, so a target above
                    // and to the left keeps 90 here.
                    if(angle == 0)
                    {
                        angle = 180;
                    }
                } else
                {
                    destWorld.x = screenPos.x;
                }

                // Within cornerView (2% of the screen) of a corner, the arrow points along that
                // corner's diagonal and moves 1% inward. For example, the top-right corner gives 45.
                if ((destWorld.x > 1- cornerView && destWorld.y > 1 - cornerView)||
                    (destWorld.x < cornerView && destWorld.y < cornerView))
                {
                    angle = destWorld.x < cornerView ? -135 : 45;
                    if(destWorld.x < cornerView)
                    {
                        destWorld.x += cornerView*0.5f;
                        destWorld.y += cornerView * 0.5f;
                    } else
                    {
                        destWorld.x -= cornerView * 0.5f;
                        destWorld.y -= cornerView * 0.5f;
                    }
                } else if ((destWorld.x > 1 - cornerView && destWorld.y < cornerView) ||
                    (destWorld.x < cornerView && destWorld.y > 1 - cornerView)) {
                    // Other diagonal: top-left gives 135 and bottom-right gives -45. For example,
                    // a target above and to the left gives destWorld (0, 1) and angle 135, then
                    // moves to (0.01, 0.99).
                    angle = destWorld.x < cornerView ? 135 : -45;
                    if (destWorld.x < cornerView)
                    {
                        destWorld.x += cornerView * 0.5f;
                        destWorld.y -= cornerView * 0.5f;
                    }
                    else
                    {
                        destWorld.x -= cornerView * 0.5f;
                        destWorld.y += cornerView * 0.5f;
                    }
                }
                // The Vector2 carries z 0. Only x and y are kept below, and the arrow's z becomes
                // 0.
                destWorld = cam.ViewportToWorldPoint(destWorld);

                arrowTransform.position = new Vector2(destWorld.x, destWorld.y);

                // Applies the scale computed on the previous frame. On the first frame
                // distanceScale still holds its default, zero.
                arrowTransform.localScale = distanceScale;
                sqrDistance = (target.position-arrowTransform.position).sqrMagnitude;
                // Lerp clamps t to 0..1. At a squared distance of 32 or less the arrow is full
                // size; at 2532 or more (about 50 units) it is at MIN_SCALE.
                distanceScale = Vector3.Lerp(MAX_SCALE, MIN_SCALE, (sqrDistance-sqrMinDistance * 2)/sqrMaxDistance);


                // The rotation is rewritten only when the angle changes.
                if (angle != previousAngle)
                {
                    arrowTransform.rotation = Quaternion.Euler(0, 0, angle);
                }
                previousAngle = angle;
                // Within a squared distance of 8 (about 2.8 units) of its edge point the arrow
                // hides.
                if(sqrDistance < 8)
                {
                    isVisible = false;
                    arrowRenderer.enabled = false;
                    return;
                }
                isVisible = true;
                arrowRenderer.enabled = true;
                return;
            }
        }  else
        {
            if (target != null)
            {
                isActive = true;
                this.gameObject.SetActive(true);
            }
        }
    }
}

/*
 * Abstract base for 2D weapon visuals: one overload plays from a source point alone, the other
 * from source toward target; RailgunEffect implements both.
 */
using UnityEngine;

public abstract class WeaponEffect2DBase : MonoBehaviour
{
    public abstract void PlayEffect(Vector2 source);

    public abstract void PlayEffect(Vector2 source, Vector2 target);
}

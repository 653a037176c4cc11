/*
 * Marks a path point, with a flag for shooting waypoints.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{

    public bool shootingWaypoint = false;
    private float idleTime = 0f;    
}

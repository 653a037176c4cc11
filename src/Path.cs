/*
 * Draws the waypoint route in the editor: a line between each pair of neighbouring waypoints and a
 * wire sphere of radius 10 on each one.
 */
using UnityEngine;

public class Path : MonoBehaviour
{
    public Waypoint[] pathWaypoints;

    public Color rayColor = Color.white;
    void OnDrawGizmos()
    {
        Gizmos.color = rayColor;

        for (int i = 0; i < pathWaypoints.Length; i++)
        {
            if (i > 0)
            {
                Gizmos.DrawLine(pathWaypoints[i - 1].transform.position, pathWaypoints[i].transform.position);
            }
            Gizmos.DrawWireSphere(pathWaypoints[i].transform.position, 10);
        }
    }
}

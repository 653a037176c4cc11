/*
 * Gives the world-space box seen by an orthographic camera. Height is twice orthographicSize and
 * width is height times the screen aspect, each grown by bufferSize. For example, size 5 on 16:9
 * with buffer 2 gives about 19.8 by 12.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static Bounds OrthographicBounds(this Camera camera, int bufferSize = 0)
    {
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float cameraHeight = camera.orthographicSize * 2;
        Bounds bounds = new Bounds(
            camera.transform.position,
            new Vector3(cameraHeight * screenAspect + bufferSize,
            cameraHeight + bufferSize, 0));
        return bounds;
    }
}

/*
 * Contract for parallax layers: InitLayer once with the camera, then UpdateLayer each frame.
 */
using UnityEngine;
public abstract class BackgroundLayerBase : MonoBehaviour {
    public abstract void InitLayer(Camera camera);
    public abstract void UpdateLayer(Camera camera, float deltaTime);
}

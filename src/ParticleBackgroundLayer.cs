/*
 * Background layer that holds particle systems; both layer hooks do nothing.
 */
using UnityEngine;
public class ParticleBackgroundLayer : BackgroundLayerBase {
    public ParticleSystem[] particleSystems;
    public override void UpdateLayer(Camera camera, float deltaTime) {
    }
    public override void InitLayer(Camera camera) {
    }
}

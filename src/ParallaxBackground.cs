/*
 * Drives every background layer with one camera: InitLayer once in Start, then UpdateLayer each
 * frame.
 */
using UnityEngine;
public class ParallaxBackground : MonoBehaviour {
    public Camera mainCamera;
    public BackgroundLayerBase[] layers;
    private bool isInit;

    private void Start() {
        if (this.mainCamera == null) {
            this.mainCamera = Camera.main;
        }
        // Without a camera, isInit stays false and Update skips every layer.
        if (this.mainCamera == null) {
            this.isInit = false;
            return;	//No need to setup shit without main camera...
        }
        this.isInit = true;
        for (int i = 0; i < this.layers.Length; i++) {
            this.layers[i].InitLayer(this.mainCamera);
        }
    }

    private void Update() {
        if (!this.isInit) {
            return;
        }
        for (int i = 0; i < this.layers.Length; i++) {
            this.layers[i].UpdateLayer(this.mainCamera,Time.deltaTime);
        }
    }
}

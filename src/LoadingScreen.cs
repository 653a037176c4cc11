/*
 * Starts an async load of the TitleScreen scene and shows its progress each frame in a fill bar,
 * with an icon sliding along the bar. A global loading indicator is shown on Start and hidden when
 * this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour {

    private AsyncOperation asyncLoad;
    public Image progressBarFront;
    public Image loadIcon;

    private Vector3 startPos;

    void Awake() {
        // The start position is stored once, so each frame's icon offset is measured from the
        // icon's original place.
        startPos = loadIcon.rectTransform.localPosition;
    }

    // Use this for initialization
    void Start () {

        LoadingIndicator.Show("");

        asyncLoad = SceneManager.LoadSceneAsync("TitleScreen");
	}
	
	// Update is called once per frame
	void Update () {
        progressBarFront.fillAmount = asyncLoad.progress;

        // With a parent width of 400 and progress 0.5, the icon sits 200 units to the right of its
        // start.
        loadIcon.rectTransform.localPosition = new Vector3(startPos.x + ((RectTransform)progressBarFront.transform.parent.transform).rect.width * progressBarFront.fillAmount, loadIcon.rectTransform.localPosition.y);
    }

    void OnDestroy() {
        LoadingIndicator.Hide();
    }
}

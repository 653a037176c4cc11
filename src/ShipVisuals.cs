/*
 * Swaps the ship sprite when its ShipControls raises a turn event, and scales every exhaust object
 * to the engine scale each frame.
 */
using UnityEngine;

public class ShipVisuals : MonoBehaviour{
    public int pNum;
    public Sprite normalSprite;
    public Sprite leftTurnSprite;
    public Sprite rightTurnSprite;
    public GameObject[] exhausts;

    public ShipControls sc;
    SpriteRenderer sr;
    /// <summary>
    /// sc must be set before Start, because the handlers are added to its event lists here.
    /// </summary>
    void Start() {
        sr = GetComponent<SpriteRenderer>();
        sc.onLeftTurn.Add(OnLeftTurn);
        sc.onNoTurn.Add(OnNormalize);
        sc.onRightTurn.Add(OnRightTurn);
    }

    public void OnLeftTurn() {
        sr.sprite = leftTurnSprite;
    }

    public void OnRightTurn() {
        sr.sprite = rightTurnSprite;
    }

    public void OnNormalize() {
        sr.sprite = normalSprite;
    }

    // Update is called once per frame
    void Update(){
        for (int i = 0; i < exhausts.Length; i++) {
            exhausts[i].transform.localScale = sc.getEngineScale();
        }
    }
}

/*
 * Ties one ship's special to a counter-measure shot pattern. Above 9.9 charge it resets the charge
 * to zero, notifies the level manager, plays the sound and starts the dispenser's shot routine.
 */
using UnityEngine;

public class SecondPlayerShip : MonoBehaviour
{
    ShipControls sc;
    public AudioClip specialAudio;
    MasterLevelManager lm;
    public UbhShotCtrl counterMeasureDispenser;
    void Awake()
    {
        lm = GameObject.Find("EventSystem").GetComponent<MasterLevelManager>();
    }

    void Start()
    {
        sc = GetComponent<ShipControls>();
        sc.onSpecialButtonPressed = OnSpecialUsed;
    }

    public void OnSpecialUsed()
    {
        if (lm.specialCharges[sc.playerNum] > 9.9f)
        {
            lm.specialCharges[sc.playerNum] = 0;
            lm.SpecialUsed(sc.playerNum);
            MusicHandler.currentHandler.PlayAudio(specialAudio, 1, 1, 1, true, false);

            counterMeasureDispenser.StartShotRoutine();
        }
    }
}

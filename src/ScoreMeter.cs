using UnityEngine;
using UnityEngine.UI;

public class ScoreMeter : MonoBehaviour
{
    public UnityEngine.UI.Image fillImage;
    public UnityEngine.UI.Text comboText;

    // Use this for initialization
    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Reads the active manager's session every frame, so the meter must only exist while a
        // level manager is active.
        comboText.text = "x" + MasterLevelManager.activeManager.session.comboMeter;
        fillImage.fillAmount = MasterLevelManager.activeManager.session.comboFill;
    }
}

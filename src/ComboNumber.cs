using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Pops a combo multiplier in large, shrinks it over shrinkTime, then bursts effects around it.
/// </summary>
public class ComboNumber : MonoBehaviour
{

    private Color baseColor;
    private Text comboText;
    public int boostedSize = 256;
    public int finalSize = 92;
    public AudioClip comboClip;
    public AudioClip comboFollowUpClip;
    public float shrinkTime = 1f;
    public float disappearTime = 0.5f;

    private float lifeTime = 0;

    private const int SPAWNED_PARTICLE_AMOUNT = 5;

    private ulong comboVal;
    private const float EXPL_DISTANCE = 85f;
    // Start is called before the first frame update
    void Start()
    {
        comboText = GetComponent<Text>();
        baseColor = comboText.color;
    }

    // Update is called once per frame
    void Update()
    {
        if (lifeTime < shrinkTime)
        {
            lifeTime += Time.deltaTime;
            comboText.fontSize = (int)Mathf.SmoothStep(boostedSize, finalSize, lifeTime / shrinkTime);
            if (lifeTime > shrinkTime)
            {
                // Caps the bursts and sounds at 10. With comboVal 0 the loop never runs, so burstCount is
                // never used as a divisor.
                int burstCount = System.Math.Min(10, (int)comboVal);
                for (int k = 0; k < burstCount; k++)
                {
                    MusicHandler.currentHandler.PlayAudio(comboFollowUpClip);
                    // Effects sit on a circle of radius EXPL_DISTANCE around the combo text. 360 / burstCount is
                    // integer division; for example, burstCount = 4 places them at 0, 90, 180 and 270 degrees.
                    IxnenexPoolManager.Create(EffectDirector.activeDirector.comboEffect, transform.position + new Vector3(EXPL_DISTANCE * Mathf.Sin(360 / burstCount * k * Mathf.PI / 180), EXPL_DISTANCE * Mathf.Cos(360 / burstCount * k * Mathf.PI / 180)), Quaternion.identity);
                }
            }
        }
        else if (lifeTime < disappearTime + shrinkTime)
        {
            lifeTime += Time.deltaTime;
            comboText.color = new Color(baseColor.r, baseColor.g, baseColor.b, Mathf.SmoothStep(1, 0, (lifeTime - shrinkTime) / disappearTime));
            if (lifeTime >= disappearTime + shrinkTime)
                gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This can be called before Start has run after activation, so the Text and its base colour
    /// are fetched here when still missing.
    /// </summary>
    public void Restart(ulong _comboVal)
    {
        MusicHandler.currentHandler.PlayAudio(comboClip);
        comboVal = _comboVal;
        gameObject.SetActive(true);
        
            if (comboText == null)
            {
                comboText = GetComponent<Text>();
                baseColor = comboText.color;
            }
            comboText.text = "x" + comboVal;
            comboText.color = baseColor;
            lifeTime = 0;
    }
}

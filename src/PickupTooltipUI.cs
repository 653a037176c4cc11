/*
 * Label that follows a world object on screen and opens and closes by its horizontal scale. Init
 * sets the translated text, collapses the width and places it once. ShowTooltip and HideToolltip
 * each replace the single running coroutine, which moves dTransitionTime between 0 and 0.4 s.
 * Update reprojects the position only while dTransitionTime is above 0, so a fully hidden tooltip
 * stops tracking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PickupTooltipUI : MonoBehaviour
{
    public Text tooltipText;
    public Transform attachedObject;

    Camera cCamera;
    RectTransform mTransform;

    /// <summary>
    /// Progress in seconds from 0 to TRANSITION_TIME, shared by both coroutines, so a reversal
    /// halfway carries on from the current width. Example: 0.2 gives SmoothStep(0, 1, 0.5) = 0.5
    /// width.
    /// </summary>
    float dTransitionTime;

    private const float TRANSITION_TIME = 0.4f;

    string nameString;

    Coroutine activeRoutine;

    // Use this for initialization
    void Awake()
    {
        dTransitionTime = 0.0f;
        mTransform = this.GetComponent<RectTransform>();
        cCamera = Camera.main;
    }

    public void Init(Transform _attachedObject, string nameString)
    {
        this.attachedObject = _attachedObject;
        this.nameString = TranslationHandler.Translate(nameString);
        this.tooltipText.text = this.nameString;

        // Zero width and full height, ready for ShowCoroutine.
        mTransform.localScale = new Vector3(0f, 1f);
        UpdatePosition();
    }

    void UpdatePosition()
    {
        if (this.attachedObject != null)
        {
            // The tooltip is placed at the object's screen point.
            Vector3 pos = Camera.main.WorldToScreenPoint(this.attachedObject.position);

            mTransform.position = pos;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (dTransitionTime > 0f)
        {
            UpdatePosition();
        }
    }

    public void ShowTooltip()
    {
        if (activeRoutine != null)
        {
            // Stops the other transition so that two coroutines do not both change
            // dTransitionTime.
            StopCoroutine(activeRoutine);
        }
        activeRoutine = StartCoroutine(ShowCoroutine());
    }

    public void HideToolltip()
    {
        if (activeRoutine != null)
        {
            StopCoroutine(activeRoutine);
        }
        activeRoutine = StartCoroutine(HideCoroutine());
    }

    IEnumerator ShowCoroutine()
    {
        while (dTransitionTime < TRANSITION_TIME)
        {
            dTransitionTime += Time.deltaTime;
            mTransform.localScale = new Vector3(Mathf.SmoothStep(0f, 1f, dTransitionTime / TRANSITION_TIME), 1f);
            yield return null;
        }
        // Clamps the overshoot from the last frame's step.
        dTransitionTime = TRANSITION_TIME;
    }

    IEnumerator HideCoroutine()
    {
        while (dTransitionTime > 0f)
        {
            dTransitionTime -= Time.deltaTime;
            mTransform.localScale = new Vector3(Mathf.SmoothStep(0f, 1f, dTransitionTime / TRANSITION_TIME), 1f);
            yield return null;
        }
        dTransitionTime = 0f;
    }
}

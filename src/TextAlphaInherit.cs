/*
 * Each frame copies the parent's alpha onto this Text and keeps its own colour. The parent graphic
 * is its Image, or else its Text, found once in Awake; with neither, nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

	public class TextAlphaInherit : MonoBehaviour
	{
        Text text;
        Graphic parentGraphic;

        void Awake()
        {
            text = this.GetComponent<Text>();
            parentGraphic = text.transform.parent.GetComponent<Image>();

            if (parentGraphic == null)
            {
                parentGraphic = text.transform.parent.GetComponent<Text>();
            }
        }

        void Update()
        {
            if (parentGraphic != null && text != null)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, parentGraphic.color.a);
            }
        }
    }

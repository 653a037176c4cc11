using UnityEngine;
using UnityEngine.UI;

	/// <summary>
	/// Copies the alpha of the parent's Image, or failing that its Text, onto this Text each frame
	/// while keeping its own RGB.
	/// </summary>
	public class TextAlphaInherit : MonoBehaviour
	{
        Text text;
        Graphic g;

        void Awake()
        {
            text = this.GetComponent<Text>();
            g = text.transform.parent.GetComponent<Image>();

            if (g == null)
            {
                g = text.transform.parent.GetComponent<Text>();
            }
        }

        void Update()
        {
            if (g != null && text != null)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, g.color.a);
            }
        }
    }

/*
 * On Start, replaces the Text content with its translation, using the current text as the key;
 * with replaceEnterChars, literal backslash-n pairs become line breaks.
 */
using UnityEngine;
using UnityEngine.UI;

	public class TextTranslation : MonoBehaviour
	{
        Text currentText;
        public bool replaceEnterChars;

        void Start()
        {
            currentText = this.GetComponent<Text>();

            if (this.replaceEnterChars)
            {
                currentText.text = TranslationHandler.Translate(currentText.text).Replace("\\n", "\n");
            } else 
            {
                currentText.text = TranslationHandler.Translate(currentText.text);
            }
        }
    }

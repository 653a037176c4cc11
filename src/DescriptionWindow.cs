/*
 * Fills a name and description text pair from translation keys. When asked, it appends a
 * translated unlock hint after a blank line.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescriptionWindow : MonoBehaviour {

    public Text name;
    public Text description;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetText(string _name, string _desc, bool showUnlockHint = false) {
        name.text = TranslationHandler.TranslateRichText(_name);
        description.text = TranslationHandler.TranslateRichText(_desc);
        if (showUnlockHint) {
            description.text += "\n\n" + TranslationHandler.TranslateRichText("char_not_fully_unlocked");
        }
    }
}

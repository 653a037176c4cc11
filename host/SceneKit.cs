/*
 * Builds scene objects in code in layers: a named object under an optional parent, then a
 * RectTransform for UI, then the component that a label, picture or button needs. Every higher
 * helper rests on the same base. Menus get their selector objects and fresh events here, and
 * sprites and clips are made from a name alone.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    // Small helpers for building scene objects in code, in place of the editor's scene files.
    static class SceneKit
    {
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // worldPositionStays false keeps the local transform values instead of adjusting them
            // to hold the world position.
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Lets AddComponent calls chain on a GameObject, as in UI(...).Add&lt;Text&gt;().
        /// </summary>
        public static T Add<T>(this GameObject go) where T : Component, new()
        {
            return go.AddComponent<T>();
        }

        public static GameObject UI(string name, Transform parent, bool active = true)
        {
            GameObject go = Obj(name, parent, active);
            go.AddComponent<RectTransform>();
            return go;
        }

        public static Text Label(string name, Transform parent, string text, bool translated = false)
        {
            Text t = UI(name, parent).Add<Text>();
            t.text = text;
            // With translated set, the text is a key and a TextTranslation sits on the same
            // object.
            if (translated) t.gameObject.Add<TextTranslation>();
            return t;
        }

        public static Image Picture(string name, Transform parent, bool active = true)
        {
            Image image = UI(name, parent, active).Add<Image>();
            // Each picture gets a blank sprite named after its object, so its sprite is not null.
            image.sprite = Blank(name);
            return image;
        }

        // A button whose click calls one method, as the editor wires it; its label is a
        // translation key.
        public static T Button<T>(string name, Transform parent, string key, UnityAction onClick) where T : Button, new()
        {
            GameObject go = UI(name, parent);
            T button = go.Add<T>();
            Text label = Label("Text", go.transform, key, true);
            // Only MainMenuButton keeps a reference to its label.
            if (button is MainMenuButton m) m.targetText = label;
            // A null onClick leaves the button with no listener; the settings language button
            // relies on this when there is no title.
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        // A single-column gamepad menu with its selection indicator and arrows.
        public static GamepadMenu Menu(GameObject go, int pNum, params Selectable[] buttons)
        {
            GamepadMenu menu = go.Add<GamepadMenu>();
            menu.pNum = pNum;
            menu.buttons = buttons;
            menu.selectionIndicator = (RectTransform)UI("SelectionIndicator", go.transform).transform;
            menu.selector = menu.selectionIndicator.gameObject.Add<Selector>();
            menu.selector.leftArrow = (RectTransform)UI("LeftArrow", menu.selectionIndicator).transform;
            menu.selector.rightArrow = (RectTransform)UI("RightArrow", menu.selectionIndicator).transform;
            // Both events start empty. Back in Scenes adds its listeners to them, so they must
            // exist before that call.
            menu.onPauseButton = new UnityEvent();
            menu.onBackButton = new UnityEvent();
            return menu;
        }

        public static Sprite Blank(string name) { return new Sprite(name); }

        public static AudioClip Clip(string name) { return new AudioClip(name); }

        public static AudioClip[] Clips(string name, int count)
        {
            var clips = new AudioClip[count];
            // The index is appended to each name: Clips("hit", 3) gives hit0, hit1 and hit2.
            for (int i = 0; i < count; i++) clips[i] = Clip(name + i);
            return clips;
        }
    }
}

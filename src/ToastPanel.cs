/*
 * Short message panel reached through the static activeToastPanel and hidden after Awake. Show
 * resets the timer t and fades in through AppearCoroutine. Update closes the panel once 1.5
 * unscaled seconds pass, unless the pointer is over it, and Close fades it out and deactivates it.
 * activeCoroutine holds the running fade and is cleared when a fade ends. Close starts a fade-out
 * only when no fade runs, so a close during fade-in does nothing then and Update tries again next
 * frame. All timing is unscaled, so toasts run while paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

	public class ToastPanel : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
	{
		private float t;

		public static ToastPanel activeToastPanel;

		Coroutine activeCoroutine;

		public Text toastText;

		public Color normalTextColor;
		public Color transparentTextColor;
		public Image img;
		public Image closeBtn;

        bool scaledTime = false;

		const float TOAST_TIME = 1.5f;

		private bool pointerOver;

		void Awake()
		{
			// The inspector colour is the opaque end of the fade; the transparent end is the same
			// colour with alpha 0.
			normalTextColor = toastText.color;
			transparentTextColor = new Color(normalTextColor.r, normalTextColor.g, normalTextColor.b, 0f);
			activeToastPanel = this;
            this.gameObject.SetActive(false);
		}

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            t += Time.unscaledDeltaTime;
            if (t > TOAST_TIME && !this.pointerOver)
            {
                this.Close();
            }
        }

        public void Show(string _text, bool isPositive = false, bool block = false)
		{
            this.gameObject.SetActive(true);
            t = 0f;
			toastText.text = _text;
			if (activeCoroutine != null)
			{
				StopCoroutine(activeCoroutine);
			}
			img.color = new Color(0f, 0f, 0f, 0f);
			activeCoroutine = StartCoroutine(AppearCoroutine());

			// With block the background takes raycasts, stopping clicks beneath it, and only then
			// does hovering keep the toast open.
			if (block)
			{
				img.raycastTarget = true;
				return;
			}
			img.raycastTarget = false;
		}

		public void Close()
		{
			if (activeCoroutine == null)
			{
				activeCoroutine = StartCoroutine(CloseCoroutine());
			}
		}

		public IEnumerator CloseCoroutine()
		{
            float closeTime = 0f;
			while (closeTime < 0.25f)
			{
				closeTime += Time.unscaledDeltaTime;
                float ctval = closeTime / 0.25f;
				img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(1f, 0f, ctval));
				toastText.color = Color.Lerp(normalTextColor, transparentTextColor, Mathf.SmoothStep(0f, 1f, ctval));
				if (closeBtn != null)
				{
					closeBtn.color = img.color;
				}
				yield return null;
			}
			this.gameObject.SetActive(false);
			// Cleared so the next toast is not held open by an old hover.
			pointerOver = false;
			activeCoroutine = null;
		}

		public IEnumerator AppearCoroutine()
		{
			float appearTime = 0f;
			while (appearTime < 0.25f)
			{
                appearTime += Time.unscaledDeltaTime;
                float ctval = appearTime / 0.25f;
                img.color = new Color(1f, 1f, 1f, Mathf.SmoothStep(0f, 1f, ctval));
                toastText.color = Color.Lerp(transparentTextColor, normalTextColor, Mathf.SmoothStep(0f, 1f, ctval));
                if (closeBtn != null)
				{
					closeBtn.color = img.color;
				}
				yield return null;
			}
            activeCoroutine = null;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			this.pointerOver = false;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Hover counts only for blocking toasts, since it copies raycastTarget.
			this.pointerOver = img.raycastTarget;
		}
	}

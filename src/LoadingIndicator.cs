/*
 * Single on-screen loading indicator driven through the static Show and Hide. Showing with text
 * sets a minimum display of one second. A Hide arriving before that only sets shouldHide; Update
 * then counts showTime down, in scaled or unscaled time, and calls Hide again once it runs out.
 * Showing without text leaves showTime unchanged, so a later Hide acts at once once no countdown
 * remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIndicator : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static LoadingIndicator instance;
    public GameObject loadingIcon;
    public Text loadingText;
    public Canvas parentCanvas;

    public bool unscaledTime;

    bool shouldHide;
    float showTime;

    public static void Show(string text = "")
    {
        if (instance != null)
        {
            instance.parentCanvas.enabled = false;
            // A new show cancels a hide still deferred from the previous one.
            instance.shouldHide = false;
            instance.loadingIcon.gameObject.SetActive(true);
            instance.loadingText.gameObject.SetActive(true);

            if (text != "")
            {
                // Example: Show("Saving") then Hide 0.3 s later keeps the indicator up about 0.7 s
                // more.
                instance.showTime = 1f;
                instance.loadingText.text = text;
            }
            else
            {
                instance.loadingText.text = "";
            }
            instance.parentCanvas.enabled = true;
        }
    }

    public static void Hide()
    {
        if (instance != null)
        {
            // Hides now only if the minimum time is over; otherwise Update finishes the job.
            if (instance.showTime <= 0f)
            {
                instance.loadingIcon.gameObject.SetActive(false);
                instance.loadingText.gameObject.SetActive(false);
            } else
            {
                instance.shouldHide = true;   
            }
        }
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (shouldHide)
        {
            if (unscaledTime)
            {
                showTime -= Time.unscaledDeltaTime;
            }
            else
            {
                showTime -= Time.deltaTime;
            }

            if (showTime <= 0f)
            {
                shouldHide = false;
                Hide();
            }
        }
    }
}

/*
 * Animates a UI Text that counts from one integer to another over fillTime seconds and formats the
 * number with a format string. SetValue jumps straight to a value and can store a one-shot
 * callback. AddValue then starts a count from the value currently shown toward a raised target.
 * Update eases the shown value each frame and runs the stored callback when that count ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedTextIncrease : MonoBehaviour
{
    public delegate void OnDoneCallback();

    int currentVal;
    int initialVal;
    int finalVal;

    private string prefix = "";

    public bool unscaledTime;
    public float fillTime = 0.25f;
    public Text text;

    float lastTime = 0;

    OnDoneCallback cb = null;

    public void SetPrefix(string _prefix, bool _unscaledTime)
    {
        prefix = _prefix;
        unscaledTime = _unscaledTime;
    }



    void Update()
    {
        if (lastTime > 0)
        {
            if (unscaledTime)
            {
                lastTime -= Time.unscaledDeltaTime;
            }
            else
            {
                lastTime -= Time.deltaTime;
            }

            if (lastTime <= 0)
            {
                currentVal = finalVal;
                RefreshText();
                if (cb != null)
                {
                    cb();
                    // Cleared so the callback runs once, for the count that follows SetValue.
                    cb = null;
                }
            }
            else
            {
                // lastTime / fillTime falls from 1 to 0, so the result starts at initialVal and
                // ends at finalVal. For example, counting 0 to 100 with fillTime 0.25 shows 50
                // when 0.125 s remain. The cast truncates the fraction.
                currentVal = (int)Mathf.SmoothStep(finalVal, initialVal, lastTime / fillTime);
                RefreshText();
            }
        }
    }

    void RefreshText()
    {
        // prefix is a format string and {0} takes currentVal. With the default empty prefix the
        // text stays empty.
        text.text = string.Format(prefix, currentVal);
    }

    public void SetValue(int val)
    {
        currentVal = val;
        finalVal = val;
        initialVal = val;

        RefreshText();
    }

    public void SetValue(int val, OnDoneCallback onDoneCb)
    {
        SetValue(val);
        cb = onDoneCb;
    }

    public void AddValue(int val)
    {
        lastTime = fillTime;
        finalVal += val;
        // Starts from the value on screen, so an AddValue during a running count carries on from
        // there; finalVal accumulates.
        initialVal = currentVal;
    }
}

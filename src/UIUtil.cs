/*
 * Static helpers, most meant to run as Unity coroutines. They include scale and colour tweens
 * driven by scaled or unscaled frame time that finish on their target and then call an optional
 * callback, and a text pulse chained from two scale tweens. There is also a random Z rotation and
 * an in-place shuffle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared coroutines and helpers for scaling, fading and random rotations.
/// </summary>
public static class UIUtil
{
    public static Quaternion RandomAngle()
    {
        return Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
    }

    public static IEnumerator Rescale(GameObject go, Vector3 target, float time, bool unscaled = false, System.Action onDone = null)
    {
        float t = 0f;
        Vector3 from = go.transform.localScale;
        // Lerp clamps t / time to 1, so the last loop frame already lands on the target; the
        // assignment after the loop matters when time is 0 or less, where the loop never runs.
        while (t < time)
        {
            t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            go.transform.localScale = Vector3.Lerp(from, target, t / time);
            yield return null;
        }

        go.transform.localScale = target;

        if (onDone != null)
        {
            onDone();
        }
    }

    public static IEnumerator FadeColor(Graphic g, float time, Color from, Color to, bool unscaled, System.Action onDone)
    {
        float t = 0f;
        g.color = from;
        while (t < time)
        {
            t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            g.color = Color.Lerp(from, to, t / time);
            yield return null;
        }

        g.color = to;

        if (onDone != null)
        {
            onDone();
        }
    }

    public static IEnumerator ExpandText(Text text, Color color, Vector3 scale, float up, float down, bool unscaled)
    {
        text.color = color;
        yield return Rescale(text.gameObject, scale, up, unscaled);
        yield return Rescale(text.gameObject, Vector3.one, down, unscaled);
    }

    public static void ShuffleList<T>(ref List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // j runs from 0 to i inclusive, so an element may stay in place; lists of zero or one
            // item are left unchanged.
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}

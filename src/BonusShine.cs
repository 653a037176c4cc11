/*
 * Switches between two animation components so only one of open or close is enabled; each time the
 * object is enabled, it starts closed.
 */
using UnityEngine;

public class BonusShine : MonoBehaviour
{
    public BasicAnimation openAnimation;
    public BasicAnimation closeAnimation;

    public void OnEnable()
    {
        this.Close();
    }

    public void Open()
    {
        this.closeAnimation.enabled = false;
        this.openAnimation.enabled = true;
    }

    public void Close()
    {
        this.openAnimation.enabled = false;
        this.closeAnimation.enabled = true;
    }
}

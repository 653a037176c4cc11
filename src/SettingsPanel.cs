using UnityEngine;

/// <summary>
/// Settings window over Session.settings; Close saves the session and hands back to closeCall.
/// </summary>
public class SettingsPanel : MonoBehaviour
{
    public System.Action closeCall;

    private bool fromTitle;
    private int pNum;

    public void Open(bool fromTitle, int pNum = 0)
    {
        this.fromTitle = fromTitle;
        this.pNum = pNum;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        Session.getInstance().Save();
        gameObject.SetActive(false);
        if (closeCall != null)
        {
            closeCall();
        }
    }
}

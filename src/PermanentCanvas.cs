using UnityEngine;

/// <summary>
/// Keeps exactly one canvas alive across scene loads; later copies destroy themselves in Awake.
/// </summary>
public class PermanentCanvas : MonoBehaviour
{
    private static GameObject instance;

    // Use this for initialization
    void Awake()
    {
        // Called before the duplicate check, so the first instance persists; duplicates are
        // destroyed right after.
        MonoBehaviour.DontDestroyOnLoad(this.gameObject);
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this.gameObject;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Keeps one instance alive across scene loads; any later copy destroys its own GameObject in
 * Awake.
 */
using UnityEngine;

public class SwitchManager : MonoBehaviour
{
	private static SwitchManager s_instance;

	void Awake()
	{
		if(s_instance != null)
		{
			Destroy(gameObject);
		} else
        {
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
    {
        
    }

    void Update()
    {
        
    }

	void OnDestroy()
	{
		if (s_instance != this)
			return;
	}
}

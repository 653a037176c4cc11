/*
 * Writes a log line whenever its object is enabled or disabled.
 */
using UnityEngine;

public class EnableDisableDebugger : MonoBehaviour
{
	private void OnEnable()
	{
		Debug.Log("Enable");
	}

	private void OnDisable()
	{
		Debug.Log("Disable");
	}
}

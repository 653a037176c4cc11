/*
 * Passes its object to IxnenexPoolManager.Return when OnShotDone is called.
 */
using UnityEngine;

public class ShotDispenser : MonoBehaviour
{
	public void OnShotDone()
	{
		IxnenexPoolManager.Return(gameObject);
	}
}

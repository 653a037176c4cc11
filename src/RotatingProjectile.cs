using UnityEngine;
using UnityEngine.UI;

public class RotatingProjectile : MonoBehaviour
{

	public float turnSpeed = 25f;

	// Update is called once per frame
	void Update()
    {
		// Degrees per second about the z axis.
		transform.Rotate(0f, 0f, turnSpeed * Time.deltaTime);
	}
}

/*
 * Amplify Color components for a camera color effect and the trigger volumes that change it. A
 * proxy carries a tiny trigger collider and a kinematic rigidbody, and each LateUpdate it copies
 * the position and rotation of its Reference transform. There is a 3D proxy and a 2D proxy. A box
 * volume's trigger callbacks look for the matching proxy type on the other collider. If the
 * proxy's owner effect has UseVolumes on and its VolumeCollisionMask includes the volume's layer,
 * the volume calls EnterVolume or ExitVolume on that owner with itself.
 */
using UnityEngine;
/// <summary>
/// The Amplify Color image effect component
/// </summary>
[ImageEffectTransformsToLDR]
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Amplify Color")]
public sealed class AmplifyColorEffect : AmplifyColorBase 
{   
}
/// <summary>
/// Proxy object with sphere collider
/// </summary>
[RequireComponent( typeof( UnityEngine.Rigidbody ) )]
[RequireComponent( typeof( UnityEngine.SphereCollider ) )]
[AddComponentMenu( "" )]
public class AmplifyColorTriggerProxy : AmplifyColorTriggerProxyBase
{
	SphereCollider sphereCollider;
	Rigidbody rigidBody;

	void Start()
	{
		sphereCollider = GetComponent<SphereCollider>();
		// A radius of 0.01 makes the proxy act almost as a point, so it enters a volume only when
		// the Reference position does.
		sphereCollider.radius = 0.01f;
		sphereCollider.isTrigger = true;

		rigidBody = GetComponent<Rigidbody>();
		// No gravity and kinematic, so physics never moves the proxy; only LateUpdate places it.
		// The rigidbody is there so trigger messages reach the volumes.
		rigidBody.useGravity = false;
		rigidBody.isKinematic = true;
	}

	void LateUpdate()
	{
		// LateUpdate runs after every Update, so the proxy follows where the Reference ended up
		// this frame.
		transform.position = Reference.position;
		transform.rotation = Reference.rotation;
	}
}
/// <summary>
/// Proxy object with 2D circle collider
/// </summary>
[RequireComponent(typeof(UnityEngine.Rigidbody2D))]
[RequireComponent(typeof(UnityEngine.CircleCollider2D))]
[AddComponentMenu("")]
public class AmplifyColorTriggerProxy2D : AmplifyColorTriggerProxyBase
{
	CircleCollider2D circleCollider;
	Rigidbody2D rigidBody;

	void Start()
	{
		circleCollider = GetComponent<CircleCollider2D>();
		circleCollider.radius = 0.01f;
		circleCollider.isTrigger = true;

		rigidBody = GetComponent<Rigidbody2D>();
		// Zero gravity scale and kinematic keep 2D physics from moving the proxy; it only follows
		// Reference.
		rigidBody.gravityScale = 0;
		rigidBody.isKinematic = true;
	}

	void LateUpdate()
	{
		transform.position = Reference.position;
		transform.rotation = Reference.rotation;
	}

}
/// <summary>
/// Common components for the proxy object.
/// </summary>
[AddComponentMenu("")]
public class AmplifyColorTriggerProxyBase : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before the first LateUpdate, which reads it every frame.
	/// </summary>
	public Transform Reference;
	/// <summary>
	/// The volume classes read UseVolumes and VolumeCollisionMask from this effect and send it
	/// enter and exit calls.
	/// </summary>
	public AmplifyColorBase OwnerEffect;
}
/// <summary>
/// Volume with Box collider
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu( "Image Effects/Amplify Color Volume" )]
public class AmplifyColorVolume : AmplifyColorVolumeBase
{
	// Messages
	void OnTriggerEnter( Collider other )
	{
		AmplifyColorTriggerProxy proxy = other.GetComponent<AmplifyColorTriggerProxy>();
		// The mask test checks this volume's layer bit; for example, layer 8 gives 1 << 8 = 256,
		// so the mask must have bit 8 set.
		if ( proxy != null && proxy.OwnerEffect.UseVolumes && (( proxy.OwnerEffect.VolumeCollisionMask & ( 1 << this.gameObject.layer ) ) != 0))
		{
			proxy.OwnerEffect.EnterVolume( this );
		}	
	}
	
	// Messages
	void OnTriggerExit( Collider other )
	{
		AmplifyColorTriggerProxy proxy = other.GetComponent<AmplifyColorTriggerProxy>();
		// Uses the same test as on enter, so a volume that passed on enter also reports its exit
		// unless the owner's settings changed in between.
		if ( proxy != null && proxy.OwnerEffect.UseVolumes && ((proxy.OwnerEffect.VolumeCollisionMask & (1 << this.gameObject.layer)) != 0))
		{
			proxy.OwnerEffect.ExitVolume( this );
		}	
	}
}
/// <summary>
/// Volume with 2D box collider
/// </summary>
[RequireComponent(typeof(UnityEngine.BoxCollider2D))]
[AddComponentMenu("Image Effects/Amplify Color Volume 2D")]
public class AmplifyColorVolume2D : AmplifyColorVolumeBase
{
	// Messages
	void OnTriggerEnter2D(Collider2D other)
	{
		AmplifyColorTriggerProxy2D proxy = other.GetComponent<AmplifyColorTriggerProxy2D>();
		if (proxy != null && proxy.OwnerEffect.UseVolumes && ((proxy.OwnerEffect.VolumeCollisionMask & (1 << this.gameObject.layer)) != 0))
		{
			proxy.OwnerEffect.EnterVolume(this);
		}
	}

	// Messages
	void OnTriggerExit2D(Collider2D other)
	{
		AmplifyColorTriggerProxy2D proxy = other.GetComponent<AmplifyColorTriggerProxy2D>();
		if (proxy != null && proxy.OwnerEffect.UseVolumes && ((proxy.OwnerEffect.VolumeCollisionMask & (1 << this.gameObject.layer)) != 0))
		{
			proxy.OwnerEffect.ExitVolume(this);
		}
	}
}

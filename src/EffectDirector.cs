/*
 * Holds effect prefabs and the battle camera behind a static activeDirector, which each Awake
 * overwrites, so the last one awakened is the one used.
 */
using UnityEngine;
using UnityEngine.UI;
using Gamelogic.Extensions;

public class EffectDirector : MonoBehaviour
{
	public static EffectDirector activeDirector;

	public AmplifyColorEffect amplifyEffect;
	public GameObject explosionPrefab;
	public GameObject silentExplosionPrefab;
	public GameObject smokePrefab;
	public GameObject comboEffect;
	public GameObject flamePrefab;
	public GameObject healthbarPrefab;
	public GameObject pickupEffectPrefab;
	public GameObject uiEffectLayer;
	public GameObject specialChargedEffect;
    public GameObject healedEffect;
	public GameObject enragedEffect;
	public GameObject shieldEffect;
	public GameObject postJumpEffect;
	public BattleCamera camera;

	void Awake()
	{
		activeDirector = this;
	}

	/// <summary>
	/// Spawns the explosion and smoke prefabs through IxnenexPoolManager.Create at the same
	/// position and rotation.
	/// </summary>
	public void CreateExplosion(Vector3 position, Quaternion rotation)
	{
		IxnenexPoolManager.Create(explosionPrefab, position, rotation);
		IxnenexPoolManager.Create(smokePrefab, position, rotation);
	}
}

using UnityEngine;

/// <summary>
/// Utility class for easy creation of your prefabs on Awake(). Useful for UI and whatnot, where its of little importance to create new class specificly for them.
/// </summary>
public class PrefabSpawner : MonoBehaviour
{
    public GameObject[] prefabsToSpawn;

    private void Awake()
    {
        // Instances are parented to this object and are not pooled.
        for (int i = 0; i < prefabsToSpawn.Length; i++)
        {
            Instantiate(prefabsToSpawn[i], gameObject.transform);
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utility class for managing a pool of game objects.
/// </summary>
public class IxnenexPoolManager : MonoBehaviour
{
    /// <summary>
    /// Only the most recent pool to Awake serves the static calls. Calls made with no pool throw.
    /// </summary>
    private static IxnenexPoolManager activePool;
    private bool turnedOn = true;

    //dictionary holding the cyclic queues for every prefab in the pool. Keys are prefab GameObject's instance IDs.
    private Dictionary<int, Queue<GameObject>> pooledObjects = new Dictionary<int, Queue<GameObject>>();

    //dictionary holding the instance IDs of retrieved game objects. Keys are the retrieved objects' own instance IDs, values are their respective prefabs' instance ids as keys in 'pooledObjects.'
    private Dictionary<int, int> retrievedObjectKeys = new Dictionary<int, int>();

    /// <summary>
    /// Sets this instance as the active pool.
    /// </summary>
    public void Reset()
    {
        activePool = this;
    }

    private void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Retrieves an object of type T, having its prefab's MonoBehaviour component attached, at the given position and rotation. Creates a queue in the dictionary, if it does not exist for the given prefab ID.
    /// </summary>
    /// <typeparam name="T">Class, attached to the retrieved gameobject</typeparam>
    /// <param name="prefab">The prefab, whose pool of objects is to be retrieved</param>
    /// <param name="position">Position of the retrieved object</param>
    /// <param name="rotation">Rotation of the retrieved object</param>
    /// <returns></returns>
    public static T Create<T>(T prefab, Vector3 position, Quaternion rotation) where T : MonoBehaviour
    {
        // Reading gameObject on a destroyed prefab throws instead of returning null.
        if (prefab.gameObject != null)
        {
            // Null after TurnOff, like the non-generic Create.
            return Create(prefab.gameObject, position, rotation)?.GetComponent<T>();
        }
        return null;
    }


    /// <summary>
    /// Turns the pooling management off.
    /// </summary>
    public static void TurnOff()
    {
        activePool.turnedOn = false;
    }

    /// <summary>
    /// Retrieves an object, having the GameObject prefab attached, at the given position and rotation. Creates a queue in the dictionary, if it does not exist for the given prefab ID.
    /// </summary>
    /// <param name="prefab">The game object prefab, whose pool of objects is to be retrieved</param>
    /// <param name="position">Position of the retrieved object</param>
    /// <param name="rotation">Rotation of the retrieved object</param>
    /// <returns></returns>
    public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Callers must handle null after TurnOff.
        if (!activePool.turnedOn)
        {
            return null;
        }
        int pID = prefab.GetInstanceID();
        GameObject pooledObject = null;
        if (activePool.pooledObjects.ContainsKey(pID))
        {
            Queue<GameObject> qu = activePool.pooledObjects[pID];
            if (qu.Count > 0)
            {
                pooledObject = qu.Dequeue();
                // Reused objects are reactivated here, so their OnEnable runs again, before the
                // position is set below.
                pooledObject.SetActive(true);
            }
            else
            {
                //all pooled objects are taken, instantiate new one
                pooledObject = GameObject.Instantiate(prefab, activePool.transform);
            }
        }
        else
        {
            activePool.pooledObjects.Add(pID, new Queue<GameObject>());
            pooledObject = GameObject.Instantiate(prefab, activePool.transform);
        }

        // This key lets Return find the queue. Returning an object twice without retrieving it
        // again fails the second time.
        activePool.retrievedObjectKeys.Add(pooledObject.GetInstanceID(), pID);
        // Position and rotation are set after activation, so OnEnable sees the old transform.
        pooledObject.transform.position = position;
        pooledObject.transform.rotation = rotation;
        return pooledObject;
    }

    /// <summary>
    /// "Returns" given object back to the pool of objects owned by its prefab's instance ID key. Deactivates the returned object.
    /// </summary>
    /// <param name="obj">The game object, to returned to the pool of objects</param>
    /// <returns>True, if successfully returned, false if instance ID of the given gameobject was not keyed in the RetrievedObjectKeys dictionary.</returns>
    public static bool Return(GameObject obj)
    {
        int iID = obj.GetInstanceID();
        //can check by instance ID, in case the given parameter is not the instance of the original prefab.
        if (activePool.retrievedObjectKeys.ContainsKey(iID))
        {
            int pID = activePool.retrievedObjectKeys[iID];
            activePool.retrievedObjectKeys.Remove(iID);
            // The object goes back into its prefab's queue for the next Create.
            activePool.pooledObjects[pID].Enqueue(obj);
            obj.SetActive(false);
            return true;
        }
        // Objects not retrieved from the pool are left active and untouched.
        return false;
    }

    private static void Clear()
    {
        foreach (KeyValuePair<int, Queue<GameObject>> kvp in activePool.pooledObjects)
        {
            kvp.Value.Clear();
        }
        activePool.pooledObjects.Clear();
    }

    private void OnDestroy()
    {
        // Clears the static reference so later calls throw instead of using a destroyed pool; a
        // newer pool that has already awoken stays active.
        if (activePool == this)
            activePool = null;
    }
}

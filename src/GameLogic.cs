/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class GameLogic : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}

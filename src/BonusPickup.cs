/*
 * Holds the pickup descriptor assigned to this bonus object, hidden from the Inspector.
 */
using UnityEngine;

public class BonusPickup : MonoBehaviour
{
    [HideInInspector]
    public PickupDescriptor activePickup;
}

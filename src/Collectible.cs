/*
 * Marks a scene object as a pickup and names which Pickup asset it gives.
 */
using UnityEngine;
public class Collectible : MonoBehaviour
{
    public Pickup type;
}

/*
 * Plays the door's sound on any collision, or when a Player-tagged trigger enters, at most once
 * per second. On the trigger it also pushes the door away from that object.
 */
using UnityEngine;
public class DoorSqueaker : MonoBehaviour
{
    private float lastPlayed = 0;
    void OnCollisionEnter(Collision collision)
    {
        if (Time.time > lastPlayed + 1)
        {
            lastPlayed = Time.time;
            GetComponent<AudioSource>().Play();
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag.StartsWith("Player"))
        {
            if (Time.time > lastPlayed + 1)
            {
                lastPlayed = Time.time;
                GetComponent<AudioSource>().Play();
                // Applies a force of 250 along the unit direction from the other object to the
                // door.
                GetComponent<Rigidbody>().AddForce((transform.position - other.transform.position).normalized * 250);
            }
        }
    }
}

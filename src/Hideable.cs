/*
 * Data for a hiding spot: the prompt text and the transform the player moves to.
 */
using UnityEngine;
public class Hideable : MonoBehaviour
{
    public string description;
    public Transform target;
}

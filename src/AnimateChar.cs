/*
 * Component with an empty body; it adds no data or behaviour.
 */
using UnityEngine;

public class AnimateChar : MonoBehaviour
{
}

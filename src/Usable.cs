/*
 * Base for objects the player can use, with the name shown in the prompt.
 */
using UnityEngine;
public abstract class Usable : MonoBehaviour
{
    public string displayName;
    public abstract bool CurrentlyUsable();
    public abstract void Use();
}

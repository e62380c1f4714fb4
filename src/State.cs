/*
 * Base for enemy states: setup on entry, then a per-frame choice of the next state, returning
 * itself to stay.
 */
using UnityEngine;
public abstract class State : ScriptableObject
{
    public abstract void StateSetup(AiFsm ai);
    public abstract State GetNextState(AiFsm ai);
}

/*
 * Wait state: stands still for a random whole number of seconds, then patrols; seeing the player
 * switches to chase.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName ="AI/WaitState")]
public class WaitState : State
{
    public State patrolState;
    public State chaseState;
    public int minWait;
    public int maxWait;
    public override void StateSetup(AiFsm ai)
    {
        // maxWait is exclusive: values 2 and 5 give a wait of 2, 3 or 4 seconds.
        ai.waitTime = new System.Random().Next(minWait, maxWait);
    }

    public override State GetNextState(AiFsm ai)
    {
        if (ai.CanSeePlayer())
        {
            return chaseState;
        }
        if (ai.timeInState > ai.waitTime)
        {
            return patrolState;
        }
        return this;
    }

}

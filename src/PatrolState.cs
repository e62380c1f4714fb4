/*
 * Patrol state: walks the agent to a random child of the Waypoints object. It switches to
 * chaseState when the player is seen and to waitState on arrival.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName ="AI/PatrolState")]
public class PatrolState : State
{
    public State waitState;
    public State chaseState;
    public float speed;
    /// <summary>
    /// This generator lives on the shared asset, so all enemies using the asset draw from the same
    /// one.
    /// </summary>
    private System.Random rng = new System.Random();

    public override void StateSetup(AiFsm ai)
    {
        // Next's upper bound is exclusive, so any waypoint child can be chosen, including the
        // current one again.
        ai.agent.SetDestination(ai.waypoints.GetChild(rng.Next(0, ai.waypoints.childCount)).position);
        ai.agent.speed = speed;
    }

    public override State GetNextState(AiFsm ai)
    {
        if (ai.CanSeePlayer())
        {
            return chaseState;
        }
        if (ai.agent.remainingDistance <= ai.agent.stoppingDistance && !ai.agent.pathPending)
        {
            return waitState;
        }
        return this;
    }
}

/*
 * Search state: after the player is lost, the enemy first walks a short way out from the last
 * known position. It then repeatedly picks a random action by weight: wait, turn in place, walk
 * further along the same line, or give up and patrol once searchForAtLeast seconds have passed.
 * Per-enemy progress lives on AiFsm, while the random generator and the summed weights live on the
 * shared asset and are rebuilt on each entry. Seeing the player at any moment returns to
 * chaseState.
 */
using UnityEngine;
using UnityEngine.AI;
using System;

[CreateAssetMenu(menuName ="AI/SearchState")]
public class SearchState : State
{
    public State patrolState;
    public State chaseState;
    public float speed;
    public float rotationSpeed;
    public float searchForAtLeast;
    public int weightWait;
    public int weightRotate;
    public int weightWalk;
    public int weightGiveUp;
    
    private int compiledWeightWait;
    private int compiledWeightRotate;
    private int compiledWeightWalk;
    private int compiledWeightGiveUp;

    private Vector3 targetPos;

    public enum Actions { none, wait, rotate, walk }

    private System.Random rnd;

    /// <summary>
    /// Because the asset is shared, each AiFsm keeps its own search on itself.
    /// </summary>
    public override void StateSetup(AiFsm ai)
    {
        rnd = new System.Random();
        ai.agent.speed = speed;
        // Weights are summed into running totals: wait 2, rotate 1, walk 3 and give up 1 become 2,
        // 3, 6 and 7.
        compiledWeightWait = weightWait;
        compiledWeightRotate = weightRotate + compiledWeightWait;
        compiledWeightWalk = weightWalk + compiledWeightRotate;
        compiledWeightGiveUp = weightGiveUp + compiledWeightWalk;
        ai.current = Actions.walk;
        // Next(1, 4) returns 1 to 3, so the first stop is 0.5, 1 or 1.5 units out.
        ai.distanceFromLast = rnd.Next(1,4) / 2f;
        // The target is lastKnownPosition plus Vector3.forward, turned lastKnownRotation degrees
        // about the up axis and scaled by distanceFromLast.
        ai.agent.SetDestination(ai.lastKnownPosition + Quaternion.AngleAxis(ai.lastKnownRotation, Vector3.up) * Vector3.forward * ai.distanceFromLast);
    }

    public override State GetNextState(AiFsm ai)
    {
        if (ai.CanSeePlayer())
        {
            return chaseState;
        }
        switch (ai.current)
        {
            case Actions.wait:
                if (ai.waitUntil <= ai.timeInState)
                {
                    ai.current = Actions.none;
                }
                break;
            case Actions.rotate:
                ai.transform.rotation = Quaternion.Slerp(ai.transform.rotation, ai.targetRot, Time.deltaTime * rotationSpeed);
                if (Quaternion.Angle(ai.transform.rotation, ai.targetRot) < 1)
                {
                    ai.current = Actions.none;
                }
                break;
            case Actions.walk:
                // A walk also ends when the path is only partial, so an unreachable point does not
                // stall the search.
                if (ai.agent.remainingDistance <= ai.agent.stoppingDistance || ai.agent.pathStatus == NavMeshPathStatus.PathPartial)
                {
                    if (!ai.agent.pathPending)
                    {
                        ai.current = Actions.none;
                    }
                }
                break;
        }
        if (ai.current == Actions.none)
        {
            // With totals 2, 3, 6 and 7: a roll of 0 or 1 waits, 2 rotates, 3 to 5 walks, and 6
            // gives up.
            int num = rnd.Next(0, compiledWeightGiveUp);
            if (num < compiledWeightWait)
            {
                ai.current = Actions.wait;
                // Next(1, 2) always returns 1, so a wait lasts one second of timeInState.
                ai.waitUntil = ai.timeInState + rnd.Next(1,2);
            }
            else if (num < compiledWeightRotate)
            {
                ai.current = Actions.rotate;
                // A relative turn of -90 to 89 degrees.
                ai.targetRot = ai.transform.rotation * Quaternion.AngleAxis(rnd.Next(0, 180) - 90, Vector3.up);
            }
            else if (num < compiledWeightWalk)
            {
                ai.current = Actions.walk;
                // Adds 0.25 to 1.75 units, so successive walks move further out along the same
                // line.
                ai.distanceFromLast += rnd.Next(1, 8) / 4f;
                ai.agent.SetDestination(ai.lastKnownPosition + Quaternion.AngleAxis(ai.lastKnownRotation, Vector3.up) * Vector3.forward * ai.distanceFromLast);
            }
            else if (ai.timeInState > searchForAtLeast)
            {
                return patrolState;
            }
        }
        return this;
    }
}

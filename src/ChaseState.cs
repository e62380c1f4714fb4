/*
 * Chase state: moves the agent at chase speed toward the player's last known position, which
 * CanSeePlayer refreshes each frame. On arrival it switches to searchState, first ending the game
 * if the enemy saw the player hide there.
 */
using UnityEngine;
[CreateAssetMenu(menuName ="AI/ChaseState")]
public class ChaseState : State
{
    public State patrolState;
    public State searchState;
    public float speed;
    public override void StateSetup(AiFsm ai)
    {
        ai.agent.speed = speed;
        ai.agent.SetDestination(ai.player.transform.position);
    }

    public override State GetNextState(AiFsm ai)
    {
        ai.CanSeePlayer();
        // The destination is reset only when the target moved more than 0.1 units, so the path is
        // not recomputed every frame.
        if ((ai.lastKnownPosition - ai.agent.destination).magnitude > .1)
        {
            ai.agent.SetDestination(ai.lastKnownPosition);
        }
        
        if (ai.agent.remainingDistance < .1 && !ai.agent.pathPending)
        {
            PlayerController controller = ai.player.GetComponentInParent<PlayerController>();
            if (controller.hidden && ai.knowsHiding)
            {
                controller.Lose("Mom found your hideout!");
            }
            return searchState;
        }

        return this;
    }
}

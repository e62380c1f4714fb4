/*
 * Drives one enemy's NavMeshAgent through a finite state machine whose states are shared State
 * assets. Each frame Update asks the current state for the next one and runs StateSetup when a
 * different state is entered. States call CanSeePlayer, which both tests sight and records where
 * the player was last seen, so chasing and searching work from the fields written here. A Sound
 * coroutine plays footsteps while the agent travels. LateUpdate lets other scripts force a chase
 * through forceChase, and Stop freezes the machine.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
public class AiFsm : MonoBehaviour
{
    public State state;
    public State chaseState;

    public Transform eyes;
    /// <summary>
    /// Full width of the sight cone in degrees. The code halves it with integer division, so 90
    /// gives 45 degrees either side of eyes.forward, and 91 also gives 45.
    /// </summary>
    public int fov;
    public float maxDistance;
    
    [HideInInspector]
    public Transform waypoints;
    [HideInInspector]
    public NavMeshAgent agent;
    [HideInInspector]
    public float timeInState;
    [HideInInspector]
    public GameObject player;
    [HideInInspector]
    public Vector3 lastKnownPosition;
    [HideInInspector]
    public float lastKnownRotation;
    [HideInInspector]
    public bool knowsHiding;
    [HideInInspector]
    public Transform forceChase;
    // Per-AI data of the shared WaitState and SearchState assets.
    [HideInInspector]
    public int waitTime;
    [HideInInspector]
    public SearchState.Actions current;
    [HideInInspector]
    public Quaternion targetRot;
    [HideInInspector]
    public float distanceFromLast;
    [HideInInspector]
    public float waitUntil;

    private bool stopped = false;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        player = GameObject.FindGameObjectWithTag("Player");
        waypoints = GameObject.Find("Waypoints").transform;
        // The agent, player and waypoints must be found before this call, because state setup
        // (PatrolState's, for one) uses them.
        state.StateSetup(this);
        StartCoroutine(Sound());
    }

    void Update()
    {
        if (!stopped)
        {
            timeInState += Time.deltaTime;
            State nextState = state.GetNextState(this);
            // States return themselves to stay, so only a different instance counts as a
            // transition.
            if (state != nextState)
            {
                state = nextState;
                timeInState = 0;
                state.StateSetup(this);
            }
        }
    }

    public bool CanSeePlayer()
    {
        bool sees = false;
        Vector3 distance = player.transform.position - eyes.position;
        RaycastHit hit;
        PlayerController controller = player.GetComponentInParent<PlayerController>();
        if (!controller.hidden || controller.hidingVisible)
        {
            // Short-circuits in order: the player is inside half the cone, the ray hits something
            // within maxDistance, and that something is the player object itself, so any collider
            // in between blocks sight.
            if (Vector3.Angle(distance, eyes.forward) < fov / 2 && Physics.Raycast(eyes.position, distance, out hit, maxDistance) && hit.collider.gameObject == player)
            {
                sees = true;
                lastKnownPosition = player.transform.position;
                lastKnownRotation = player.transform.eulerAngles.y - 90;
                if (controller.hidden && controller.hidingVisible)
                {
                    // True only when the player is spotted during the brief hidingVisible window
                    // after hiding, which lets ChaseState end the game on arrival.
                    knowsHiding = true;
                }
                else
                {
                    knowsHiding = false;
                }
            }
        }
        // Debug lines for the forward ray and the two cone edges, drawn red while the player is
        // seen.
        Debug.DrawRay(eyes.transform.position, eyes.forward.normalized * maxDistance, sees ? Color.red : Color.green);
        Debug.DrawRay(eyes.transform.position, eyes.rotation * Quaternion.AngleAxis(fov / 2, Vector3.up) * Vector3.forward.normalized * maxDistance, sees ? Color.red : Color.green);
        Debug.DrawRay(eyes.transform.position, eyes.rotation * Quaternion.AngleAxis(360 - (fov / 2), Vector3.up) * Vector3.forward.normalized * maxDistance, sees ? Color.red : Color.green);
        return sees;
    }

    private IEnumerator Sound()
    {
        while (true)
        {
            if (agent.remainingDistance > agent.stoppingDistance && !agent.pathPending)
            {
                GetComponent<AudioSource>().Play();
            }
            // The step interval shrinks with speed: at speed 2.5 a step plays every 0.25 s.
            yield return new WaitForSeconds(0.625f / agent.speed);
        }
    }

    public void LateUpdate()
    {
        // Runs after every Update of the frame, so it overrides whatever the state machine chose.
        // timeInState is not reset here.
        if (forceChase != null)
        {
            lastKnownPosition = forceChase.position;
            lastKnownRotation = forceChase.eulerAngles.y - 90;
            state = chaseState;
            state.StateSetup(this);
            forceChase = null;
        }
    }

    public void Stop()
    {
        stopped = true;
        // With a stopping distance this large, the agent stops within 1000 units of any
        // destination, which also silences the Sound coroutine.
        agent.stoppingDistance = 1000;
    }
}

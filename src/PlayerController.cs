/*
 * Runs the player: movement, hiding, picking up and consuming items, using objects, the awakeness
 * timer and the end of the game. Start builds the chosen character, finds UI elements by name and
 * scatters pickups over empty spawn slots. The trigger callbacks keep track of the current pickup,
 * use and hide targets and the home-zone flag. UpdatePickupText turns these into a prompt, and the
 * action key in Update acts on them. Lose ends the game once, whether by capture, sleep, being
 * found hiding or starting the raid, and stops the enemy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
public class PlayerController : MonoBehaviour
{
    public float baseSpeed;
    public float speedPerAwakeness;
    public float gravity;
    public int awakeness;
    public float awakenessLossPerSecond;
    public float rotationSpeed;
    public float hideSpeed;

    public GameObject inventoryPrefab;
    public GameObject[] pickupPrefabs;

    private CharacterController ctrl;

    /// <summary>
    /// Pickups in reach, in the order they were entered; the first one is shown in the prompt and
    /// taken.
    /// </summary>
    private List<GameObject> pickupTargets = new List<GameObject>();
    private GameObject hideTarget;
    private GameObject useTarget;

    private Text pickupText;
    private Text scoreText;
    private Image awakenessImg;
    private Text finalScore;
    private Canvas mainUi;
    private Canvas gameOver;
    [HideInInspector]
    public bool isInHomeZone;
    /// <summary>
    /// One stack per Pickup asset; a stack is removed when it reaches zero.
    /// </summary>
    private Dictionary<Pickup, InventoryItem> inventory = new Dictionary<Pickup, InventoryItem>();
    private AudioSource gameOverSound;
    private RectTransform inventoryUi;
    [HideInInspector]
    public bool hidden;
    /// <summary>
    /// True while the player glides back out of a hideout; the action key is ignored during that
    /// time.
    /// </summary>
    private bool unhiding;
    private Vector3 unhiddenPos;
    private Quaternion unhiddenRot;
    private Vector3 hiddenPos;
    private Quaternion hiddenRot;
    private int points = 0;
    [HideInInspector]
    public bool hidingVisible;
    /// <summary>
    /// Once set, Update ignores input, Lose does nothing more and the decay coroutine ends.
    /// </summary>
    private bool lost = false;
    public GameObject cynorelModel;
    public GameObject prinomexModel;
    public GameObject zenlebexModel;
    public GameObject removalCynorel;
    public GameObject removalPrinomex;
    public GameObject removalZenlebex;

    void Start()
    {
        // A missing key defaults to cynorel. An unknown name matches no case, so no model is added
        // and nothing is destroyed.
        switch (PlayerPrefs.GetString("character", "cynorel"))
        {
            case "cynorel":
                // The model becomes a child of the player, and the matching removal object is
                // destroyed.
                Instantiate(cynorelModel, transform);
                Destroy(removalCynorel);
                break;
            case "prinomex":
                Instantiate(prinomexModel, transform);
                Destroy(removalPrinomex);
                break;
            case "zenlebex":
                Instantiate(zenlebexModel, transform);
                Destroy(removalZenlebex);
                break;
        }
        // Each lookup needs an object with exactly this name in the scene; otherwise Find returns
        // null and the call throws.
        pickupText = GameObject.Find("PickupText").GetComponent<Text>();
        scoreText = GameObject.Find("ScoreText").GetComponent<Text>();
        awakenessImg = GameObject.Find("EnergyBarEmpty").GetComponent<Image>();
        finalScore = GameObject.Find("FinalScore").GetComponent<Text>();
        mainUi = GameObject.Find("DefaultCanvas").GetComponent<Canvas>();
        gameOver = GameObject.Find("GameOverCanvas").GetComponent<Canvas>();
        gameOverSound = GameObject.Find("GameOverSound").GetComponent<AudioSource>();
        inventoryUi = GameObject.Find("Inventory").GetComponent<RectTransform>();
        Transform itemSpawns = GameObject.Find("ItemSpawns").transform;
        System.Random rnd = new System.Random();
        for (int i = 0; i < pickupPrefabs.Length; i++)
        {
            // Each prefab must carry a Collectible whose Pickup sets how many copies spawn.
            int spawnAmount = pickupPrefabs[i].GetComponent<Collectible>().type.spawnAmount;
            for (int a = 0; a < spawnAmount; a++)
            {
                Transform trans;
                // Re-rolls until it finds a spawn slot with no children, so each slot holds at
                // most one item. The total of all spawnAmount values must not exceed the slot
                // count, or no empty slot remains and the loop never ends.
                do
                {
                    trans = itemSpawns.GetChild(rnd.Next(0, itemSpawns.childCount));
                }
                while (trans.childCount != 0);
                Instantiate(pickupPrefabs[i], trans);
            }
        }
        ctrl = GetComponent<CharacterController>();
        StartCoroutine(AwakenessDecay());
    }

    void Update()
    {
        if (!lost)
        {
            float vertical = Input.GetAxis("Vertical");
            float horizontal = Input.GetAxis("Horizontal");
            // The two axes are mixed diagonally: up alone gives (1, 0, 1) and right alone gives
            // (1, 0, -1).
            Vector3 input = new Vector3(vertical + horizontal, 0, vertical - horizontal);
            // Caps the length at 1: up alone has length about 1.41, and up plus right gives (2, 0,
            // 0); both are scaled down to 1.
            if (input.magnitude > 1) input = input.normalized;

            if (!hidden)
            {
                if (input.magnitude > 0)
                {
                    // Turns the player toward the movement direction at a rate set by
                    // rotationSpeed and frame time.
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(input), Time.deltaTime * rotationSpeed);
                }
                // Speed grows with awakeness: baseSpeed 2, speedPerAwakeness 0.02 and awakeness 50
                // give 3 units per second. Gravity is added as a constant vertical speed.
                ctrl.Move((input * (baseSpeed + speedPerAwakeness * awakeness) + new Vector3(0, gravity, 0)) * Time.deltaTime);
            }
            else
            {
                if (unhiding)
                {
                    // Within 0.02 units and 1 degree of the stored spot, the player snaps into
                    // place and gets control back.
                    if ((unhiddenPos - transform.position).magnitude < 0.02 && Quaternion.Angle(unhiddenRot, transform.rotation) < 1f)
                    {
                        transform.SetPositionAndRotation(unhiddenPos, unhiddenRot);
                        hidden = false;
                        unhiding = false;
                        UpdatePickupText();
                    }
                    else
                    {
                        // Because the target is the first argument, hideSpeed is the share of the
                        // remaining offset kept each frame: 0.9 closes 10 percent of the gap per
                        // frame.
                        transform.SetPositionAndRotation(Vector3.Slerp(unhiddenPos, transform.position, hideSpeed), Quaternion.Slerp(unhiddenRot, transform.rotation, hideSpeed));
                    }
                }
                else
                {
                    // While hidden, the same easing moves the player to the hideout target and
                    // holds them there.
                    transform.SetPositionAndRotation(Vector3.Slerp(hiddenPos, transform.position, hideSpeed), Quaternion.Slerp(hiddenRot, transform.rotation, hideSpeed));
                }
            }

            // One key does several jobs, tried in order: leave the hideout, pick up, use, hide,
            // start the raid.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Joystick1Button0))
            {
                if (!unhiding)
                {
                    if (hidden)
                    {
                        unhiding = true;
                        UpdatePickupText();
                    }
                    else if (pickupTargets.Count != 0)
                    {
                        GameObject target = pickupTargets[0];
                        Pickup pickup = target.GetComponent<Collectible>().type;
                        InventoryItem inv;
                        // The first item of a type creates its stack and button. The click handler
                        // captures this stack, so the button consumes from it.
                        if (!inventory.ContainsKey(pickup))
                        {
                            inv = new InventoryItem();
                            inv.amount = 1;
                            inv.type = pickup;
                            inv.myButton = Instantiate(inventoryPrefab, inventoryUi);
                            inv.myButton.GetComponent<Button>().onClick.AddListener(() => Consume(inv));
                            inventory.Add(pickup, inv);
                        }
                        else
                        {
                            inv = inventory[pickup];
                            inv.amount++;
                        }
                        inv.UpdateText();
                        // The target is removed from the list before Destroy so the prompt can
                        // show the next pickup in reach.
                        pickupTargets.Remove(target);
                        Destroy(target);
                        UpdatePickupText();
                        // Picking up an item adds its points; consuming it takes them away again.
                        ChangePoints(pickup.pointValue);
                    }
                    else if (useTarget != null)
                    {
                        Usable usable = useTarget.GetComponent<Usable>();
                        // The prompt is refreshed afterwards, because using the object may make it
                        // unusable.
                        if (usable.CurrentlyUsable())
                        {
                            useTarget.GetComponent<Usable>().Use();
                        }
                        UpdatePickupText();
                    }
                    else if (hideTarget != null)
                    {
                        // Position and rotation are stored so that leaving the hideout can glide
                        // back to where the player stood.
                        hidden = true;
                        hidingVisible = true;
                        unhiddenPos = transform.position;
                        unhiddenRot = transform.rotation;
                        Transform hideloc = hideTarget.GetComponent<Hideable>().target;
                        hiddenPos = hideloc.position;
                        hiddenRot = hideloc.rotation;
                        // After 0.1 s, UnsetHiddenVisible clears hidingVisible.
                        Invoke("UnsetHiddenVisible", .1f);
                        UpdatePickupText();
                    }
                    else if (isInHomeZone && points > 0)
                    {
                        // Starting the raid needs a positive score and reuses the game-over screen
                        // with a success message.
                        Lose("You successfully start the Raid!\nScore: " + points);
                    }
                }
            }
            // Shift consumes from the stack with the smallest awakenessValue, and Control (below)
            // from the largest. On a tie, the stack met first in the dictionary wins.
            if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.Joystick1Button1))
            {
                InventoryItem item = null;
                foreach (InventoryItem inv in inventory.Values)
                {
                    if (item == null || item.type.awakenessValue > inv.type.awakenessValue) item = inv;
                }
                if (item != null)
                {
                    Consume(item);
                }
            }
            if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.Joystick1Button2))
            {
                InventoryItem item = null;
                foreach (InventoryItem inv in inventory.Values)
                {
                    if (item == null || item.type.awakenessValue < inv.type.awakenessValue) item = inv;
                }
                if (item != null)
                {
                    Consume(item);
                }
            }
        }
    }
    void UnsetHiddenVisible()
    {
        hidingVisible = false;
    }
    void OnTriggerEnter(Collider other)
    {
        RaycastHit hit;
        // Accepts the trigger only in line of sight. The ray covers 90 percent of the distance,
        // uses all layers but layer 2 (mask -5) and ignores triggers. The path counts as clear if
        // the ray hits nothing, the object itself or a child of it.
        if (!Physics.Raycast(transform.position, other.transform.position - transform.position, out hit, (other.transform.position - transform.position).magnitude * .9f, -5, QueryTriggerInteraction.Ignore) || hit.collider.gameObject == other.gameObject || hit.transform.parent == other.transform)
        {
            // While the player is hidden, no trigger counts, including the enemy's.
            if (hidden)
            {
                return;
            }
            if (other.tag.StartsWith("Enemy"))
            {
                Lose("Mom caught you!");
                // Destroy on a Collider removes only that collider component, so this trigger
                // cannot fire again.
                Destroy(other);
            }
            else if (other.GetComponent<Collectible>() != null && !pickupTargets.Contains(other.gameObject))
            {
                pickupTargets.Add(other.gameObject);
                UpdatePickupText();
            }
            else if (other.GetComponent<Usable>() != null)
            {
                useTarget = other.gameObject;
                UpdatePickupText();
            }
            else if (other.GetComponent<Hideable>() != null)
            {
                hideTarget = other.gameObject;
                UpdatePickupText();
            }
            else if (other.tag.StartsWith("HomeZone"))
            {
                isInHomeZone = true;
                UpdatePickupText();
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        // Exits are handled without the line-of-sight check, so leaving a trigger always clears
        // its target.
        if (other.GetComponent<Collectible>() != null && pickupTargets.Contains(other.gameObject))
        {
            pickupTargets.Remove(other.gameObject);
            UpdatePickupText();
        }
        else if (other.gameObject == hideTarget)
        {
            hideTarget = null;
            UpdatePickupText();
        }
        else if (other.gameObject == useTarget)
        {
            useTarget = null;
            UpdatePickupText();
        }
        else if (other.tag.StartsWith("HomeZone"))
        {
            isInHomeZone = false;
            UpdatePickupText();
        }
    }

    void UpdatePickupText()
    {
        // The order matches the action key in Update. The use prompt appears only while the object
        // is currently usable.
        if (unhiding)
        {
            pickupText.text = string.Empty;
        }
        else if (hidden)
        {
            pickupText.text = "Press [SPACE] to leave hideout";
        }
        else if (pickupTargets.Count != 0)
        {
            pickupText.text = "Press [SPACE] to pick up " + pickupTargets[0].GetComponent<Collectible>().type.displayName;
        }
        else if (useTarget != null && useTarget.GetComponent<Usable>().CurrentlyUsable())
        {
            pickupText.text = "Press [SPACE] to use " + useTarget.GetComponent<Usable>().displayName;
        }
        else if (hideTarget != null)
        {
            pickupText.text = "Press [SPACE] to hide " + hideTarget.GetComponent<Hideable>().description;
        }
        else if (isInHomeZone && points != 0)
        {
            pickupText.text = "Press [SPACE] to start Raid with your Caffeine! (Score: " + points + ")";
        }
        else
        {
            pickupText.text = string.Empty;
        }
    }

    IEnumerator AwakenessDecay()
    {
        while (!lost && awakeness > 0)
        {
            // The fill is set before each wait: awakeness 50 shows the bar half full.
            awakenessImg.fillAmount = awakeness / 100f;
            // One point is lost per tick: an awakenessLossPerSecond of 2 means a tick every 0.5 s.
            yield return new WaitForSeconds(1 / awakenessLossPerSecond);
            awakeness--;
        }
        // Reached when awakeness hits 0 and also after another Lose; in that second case the lost
        // flag makes this call do nothing.
        Lose("You fell asleep.");
    }

    public void Lose(string reason)
    {
        if (!lost)
        {
            lost = true;
            finalScore.text = reason;
            mainUi.enabled = false;
            gameOver.enabled = true;
            gameOverSound.Play();
            // Only one Enemy-tagged object is found and stopped.
            GameObject.FindGameObjectWithTag("Enemy").GetComponent<AiFsm>().Stop();
        }
    }

    private void ChangePoints(int amount)
    {
        points += amount;
        scoreText.text = "Score: " + points;
        UpdatePickupText();
    }

    private void Consume(InventoryItem pickup)
    {
        // Does nothing for an empty stack.
        if (pickup.amount > 0)
        {
            pickup.amount--;
            awakeness += pickup.type.awakenessValue;
            // Awakeness is capped at 100: 90 plus a value of 25 gives 100.
            awakeness = Mathf.Min(awakeness, 100);
            awakenessImg.fillAmount = awakeness / 100f;
            if (pickup.amount > 0)
            {
                pickup.UpdateText();
            }
            else
            {
                // An emptied stack loses its button and its dictionary entry, so the next pickup
                // of that type starts a new stack.
                Destroy(pickup.myButton);
                inventory.Remove(pickup.type);
            }
            ChangePoints(-pickup.type.pointValue);
        }
    }
}

// The game's two scenes, main_menu and level2, built in code as the Unity scene files would hold
// them, with no art. Part of the console host, used by the program and by the tests.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The static constructor runs before the first call to Load, so the handler is in place before
    /// any scene is requested; Engine.Frame raises sceneLoaded only after it has removed the old
    /// scene's objects.
    /// </summary>
    static Scenes()
    {
        SceneManager.sceneLoaded += name =>
        {
            if (name == "main_menu") MainMenu();
            if (name == "level2") Level2();
        };
    }

    /// <summary>Loads the scene as the game does, then runs the frame that starts it.</summary>
    public static void Load(string name)
    {
        // LoadScene only records the name. The first frame removes the old scene and builds the
        // new one at its end, and the second frame sends OnEnable and Start and then the new
        // scene's first Update.
        SceneManager.LoadScene(name);
        Engine.Frame();
        Engine.Frame();
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        // The parent is set before the position, and position is a world value, so x and z are
        // world coordinates whatever the parent; for example, Eyes at (12, 12) under Mom sits at
        // local (0, 0, 0).
        g.transform.parent = parent;
        g.transform.position = new Vector3(x, 0, z);
        return g;
    }

    static void Box(GameObject g, float x, float z, bool trigger)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        // Every box is 2 tall and centred on the object's position, because center stays at zero.
        box.size = new Vector3(x, 2, z);
        box.isTrigger = trigger;
    }

    static Button Button(string name, GameObject parent) => Make(name, parent.transform).AddComponent<Button>();

    static GameObject Drink(string name, int points, int awakeness, int spawnAmount)
    {
        // The drink is taken out of the scene roots, so it gets no frames or trigger checks until
        // it is instantiated. Copies share this one Pickup object, because Instantiate remaps only
        // the objects and components it copies.
        GameObject g = Engine.Prefab(Make(name));
        Box(g, 1.6f, 1.6f, true);
        g.AddComponent<Collectible>().type = new Pickup { displayName = name, pointValue = points, awakenessValue = awakeness, spawnAmount = spawnAmount };
        return g;
    }

    static GameObject Model(string name)
    {
        GameObject g = Engine.Prefab(Make(name));
        g.AddComponent<AnimateChar>();
        return g;
    }

    static void MainMenu()
    {
        // SelectCharacters starts inactive, so its three buttons are left out of the host's button
        // list until something activates the panel.
        ButtonResponder menu = Make("Menu").AddComponent<ButtonResponder>();
        menu.mainMenu = Make("MainMenu");
        menu.selectCharacters = Make("SelectCharacters");
        menu.selectCharacters.SetActive(false);
        Button("Play", menu.mainMenu).onClick.AddListener(menu.LoadGame);
        Button("Start", menu.mainMenu).gameObject.AddComponent<MainMenuButton>();
        Button("Quit", menu.mainMenu).onClick.AddListener(menu.QuidGame);
        Button("Cynorel", menu.selectCharacters).onClick.AddListener(menu.ChooseCharCynorel);
        Button("Prinomex", menu.selectCharacters).onClick.AddListener(menu.ChooseCharPrinomex);
        Button("Zenlebex", menu.selectCharacters).onClick.AddListener(menu.ChooseCharZenlebex);
    }

    /// <summary>
    /// The player starts at the origin in the HomeZone; pickups lie toward +x, the coffee machine at
    /// +z, the wardrobe at -x, the door at -z with a wall behind it, and Mom patrols far off at +x +z.
    /// </summary>
    static void Level2()
    {
        GameObject player = Make("Player", tag: "Player");
        // A radius of 0.3 gives the player a 0.6 by 2 by 0.6 box for trigger overlaps.
        player.AddComponent<CharacterController>().radius = 0.3f;
        PlayerController pc = player.AddComponent<PlayerController>();
        pc.baseSpeed = 1;
        pc.speedPerAwakeness = 0.02f;
        pc.gravity = -1;
        pc.awakeness = 100;
        pc.awakenessLossPerSecond = 0.5f;
        pc.rotationSpeed = 10;
        pc.hideSpeed = 0.8f;
        // Label is made as a child of the prefab, so it leaves the scene together with the prefab
        // rather than standing as a root of its own.
        pc.inventoryPrefab = Engine.Prefab(Make("InventoryButton"));
        pc.inventoryPrefab.AddComponent<Button>();
        Make("Label", pc.inventoryPrefab.transform).AddComponent<Text>();
        // Cola gives 5 points and 10 awakeness with a spawnAmount of 2; Energy Drink gives 15 and
        // 30 with a spawnAmount of 1.
        pc.pickupPrefabs = new[] { Drink("Cola", 5, 10, 2), Drink("Energy Drink", 15, 30, 1) };
        pc.cynorelModel = Model("CynorelModel");
        pc.prinomexModel = Model("PrinomexModel");
        pc.zenlebexModel = Model("ZenlebexModel");
        pc.removalCynorel = Make("Cynorel", null, -2, 2);
        pc.removalPrinomex = Make("Prinomex", null, -2, 3);
        pc.removalZenlebex = Make("Zenlebex", null, -2, 4);
        // The trigger and the player's box overlap while |x| and |z| are both under (4 + 0.6) / 2
        // = 2.3, so the player starts inside the zone.
        Box(Make("HomeZone", tag: "HomeZone"), 4, 4, true);

        GameObject mom = Make("Mom", null, 12, 12, "Enemy");
        Box(mom, 1, 1, true);
        mom.AddComponent<NavMeshAgent>().stoppingDistance = 0.05f;
        mom.AddComponent<AudioSource>();
        AiFsm ai = mom.AddComponent<AiFsm>();
        // Eyes is placed at Mom's own position, so sight lines start at her centre.
        ai.eyes = Make("Eyes", mom.transform, 12, 12).transform;
        ai.fov = 90;
        ai.maxDistance = 10;
        var patrol = new PatrolState { speed = 2 };
        var wait = new WaitState { minWait = 1, maxWait = 4 };
        var chase = new ChaseState { speed = 4 };
        var search = new SearchState { speed = 2, rotationSpeed = 5, searchForAtLeast = 5, weightWait = 2, weightRotate = 1, weightWalk = 3, weightGiveUp = 1 };
        // Each state holds the states it can hand over to: patrol goes to wait or chase, wait to
        // patrol or chase, chase to patrol or search, and search to patrol or chase.
        patrol.waitState = wait;
        patrol.chaseState = chase;
        wait.patrolState = patrol;
        wait.chaseState = chase;
        chase.patrolState = patrol;
        chase.searchState = search;
        search.patrolState = patrol;
        search.chaseState = chase;
        ai.state = patrol;
        ai.chaseState = chase;
        GameObject waypoints = Make("Waypoints");
        foreach ((float x, float z) in new[] { (12f, 12f), (12f, 5f), (5f, 12f), (9f, 9f) }) Make("Waypoint", waypoints.transform, x, z);

        GameObject spawns = Make("ItemSpawns");
        foreach ((float x, float z) in new[] { (3f, 0f), (5f, 1f), (7f, 0f), (4f, -3f), (3f, 3f), (8f, -2f), (-3f, 4f), (5f, -6f) })
            Make("Spawn", spawns.transform, x, z);

        GameObject machine = Make("CoffeeMachine", null, 0, 5);
        // Turned 180 degrees about y, the machine's forward is -z, so at (0, 5) it faces the
        // origin.
        machine.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
        Box(machine, 1.5f, 1.5f, true);
        machine.AddComponent<AudioSource>();
        UsableCoffeeMachine coffee = machine.AddComponent<UsableCoffeeMachine>();
        coffee.displayName = "Coffee Machine";
        // The coffee prefab is built like the other drinks, but with a spawnAmount of 0.
        coffee.coffeePrefab = Drink("Coffee", 10, 25, 0);

        GameObject wardrobe = Make("Wardrobe", null, -5);
        Box(wardrobe, 2, 2, true);
        Hideable hideable = wardrobe.AddComponent<Hideable>();
        hideable.description = "in the wardrobe";
        // Inside sits at world (-5.5, 0, 0), which is local (-0.5, 0, 0) within the wardrobe.
        hideable.target = Make("Inside", wardrobe.transform, -5.5f).transform;

        GameObject door = Make("Door", null, 0, -6);
        // The first box is the solid one that Rigidbody.Step tests for collisions; the larger
        // second box is the trigger the player walks into.
        Box(door, 1.5f, 0.2f, false);
        Box(door, 2.5f, 2, true);
        door.AddComponent<Rigidbody>().mass = 5;
        door.AddComponent<AudioSource>();
        door.AddComponent<DoorSqueaker>();
        // Walls are solid boxes that block raycasts and the door's rigidbody but not the player,
        // whose CharacterController ignores solids. The door can slide about 1.8 toward -z before
        // it meets this wall.
        Box(Make("Wall", null, 0, -8), 4, 0.2f, false);
        Box(Make("Wall", null, 6, 0), 0.2f, 3, false);
        Box(Make("Wall", null, 9, 6), 3, 0.2f, false);

        GameObject ui = Make("DefaultCanvas");
        ui.AddComponent<Canvas>();
        Make("PickupText", ui.transform).AddComponent<Text>();
        Make("ScoreText", ui.transform).AddComponent<Text>().text = "Score: 0";
        Make("EnergyBarEmpty", ui.transform).AddComponent<Image>();
        // Inventory is made with a RectTransform as its transform.
        new GameObject("Inventory", typeof(RectTransform)).transform.parent = ui.transform;
        GameObject end = Make("GameOverCanvas");
        // The host skips buttons under a disabled canvas, so the MainMenu button and the final
        // score appear only once this canvas is enabled.
        end.AddComponent<Canvas>().enabled = false;
        Make("FinalScore", end.transform).AddComponent<Text>();
        Button("MainMenu", end).gameObject.AddComponent<GameOverButton>();
        Make("GameOverSound").AddComponent<AudioSource>();

        GameObject cam = Make("Main Camera");
        cam.transform.position = new Vector3(-6, 10, -6);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraController>().player = player;
        // The shader is given only a name.
        cam.AddComponent<XRayReplacement>().XRayShader = new Shader { name = "XRay" };
        cam.AddComponent<gitKeepShaders>();
    }
}

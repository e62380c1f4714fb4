/*
 * Drives the game through its scenes with xUnit facts, each starting from a fresh Scenes.Load and
 * then steering it with Program.Do text commands ("click", "press", "move", "wait"), single
 * Engine.Frame calls and direct edits to positions and fields. Helpers find the player, the first
 * PlayerController and AiFsm, and the on-screen texts by object name. Assertions then read back
 * the printed screen, texts, scores, states and positions, so the expected numbers record the
 * game's rules.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Picks every live instance of T that Program.All reports; Controller and Mom below use the
    /// first, so they assume one player and one Mom unless a test adds more.
    /// </summary>
    static T[] All<T>() where T : class => Program.All<T>().ToArray();
    static GameObject Player => GameObject.Find("Player");
    static PlayerController Controller => All<PlayerController>()[0];
    static AiFsm Mom => All<AiFsm>()[0];
    static string Prompt => GameObject.Find("PickupText").GetComponent<Text>().text;
    static string Score => GameObject.Find("ScoreText").GetComponent<Text>().text;
    static string Final => GameObject.Find("FinalScore").GetComponent<Text>().text;
    static bool EndShows => GameObject.Find("GameOverCanvas").GetComponent<Canvas>().enabled;
    /// <summary>
    /// Each inventory button's label comes from a Text in its children; buttons without one are
    /// skipped, so Labels lists only labelled entries.
    /// </summary>
    static string[] Labels => All<Button>().Select(b => b.gameObject.GetComponentInChildren<Text>()?.text).Where(t => t != null).ToArray();

    /// <summary>
    /// Sets x and z with y fixed at 0, then runs one frame so proximity, sight and prompts react to
    /// the new spot before the caller asserts.
    /// </summary>
    static void Go(Component c, float x, float z)
    {
        c.transform.position = new Vector3(x, 0, z);
        Engine.Frame();
    }

    /// <summary>
    /// Moves the player onto the pickup's x and z, keeping its own y of 0, and presses Space to
    /// take it.
    /// </summary>
    static void PickUp(Collectible c)
    {
        Go(Player.transform, c.transform.position.x, c.transform.position.z);
        Program.Do("press Space");
    }

    static void Menu()
    {
        Scenes.Load("main_menu");
        Program.Do("click Play");
    }

    [Fact]
    public void TheMenuStoresACharacterWhenNoneIsStored()
    {
        // An empty stored character is what the menu must replace with one of the three names.
        PlayerPrefs.SetString("character", "");
        Scenes.Load("main_menu");
        Assert.Contains(PlayerPrefs.GetString("character"), new[] { "cynorel", "prinomex", "zenlebex" });
    }

    [Fact]
    public void PlayShowsTheCharacterSelection()
    {
        Menu();
        Assert.Null(GameObject.Find("MainMenu"));
        Assert.Equal("--\nbutton Cynorel\nbutton Prinomex\nbutton Zenlebex\n", Program.Screen());
    }

    [Fact]
    public void ACharacterButtonStoresItAndLoadsTheLevelWithItsModel()
    {
        Menu();
        Program.Do("click Prinomex");
        Assert.Equal("prinomex", PlayerPrefs.GetString("character"));
        Assert.Equal("PrinomexModel", Player.transform.GetChild(0).gameObject.name);
        Assert.Null(GameObject.Find("Prinomex"));
        Assert.NotNull(GameObject.Find("Zenlebex"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Scenes.Load("main_menu");
        Program.Do("click Quit");
        Assert.True(Engine.quitRequested);
        // The quit flag is static, so it is cleared to keep it from carrying into later tests.
        Engine.quitRequested = false;
    }

    [Fact]
    public void StartLoadsTheLevel()
    {
        Scenes.Load("main_menu");
        Program.Do("click Start");
        Assert.NotNull(Player);
    }

    [Fact]
    public void TheEndScreensMainMenuButtonLoadsTheMenu()
    {
        Scenes.Load("level2");
        // The player starts at the origin, so Mom half a unit away catches them and the end screen
        // with its MainMenu button appears.
        Go(Mom, 0.5f, 0);
        Program.Do("click MainMenu");
        Assert.NotNull(GameObject.Find("Menu"));
    }

    [Fact]
    public void TheLevelPutsOnePickupOnEachEmptySpawnPointAndAwakenessDrains()
    {
        Scenes.Load("main_menu");
        // Loading through SceneManager and then running a frame lets the level start the usual way
        // before spawn points are inspected.
        SceneManager.LoadScene("level2");
        Engine.Frame();
        Transform spawns = GameObject.Find("ItemSpawns").transform;
        // With the first pickup type's amount set one below the spawn-point count, the next frame
        // must still leave exactly one child under every spawn point.
        Controller.pickupPrefabs[0].GetComponent<Collectible>().type.spawnAmount = spawns.childCount - 1;
        Engine.Frame();
        Assert.All(Enumerable.Range(0, spawns.childCount), i => Assert.Equal(1, spawns.GetChild(i).childCount));
        Program.Do("wait 2");
        // Two seconds of waiting must leave awakeness at 99, and the bar's fill at 0.99, which is
        // 99 over 100.
        Assert.Equal(99, Controller.awakeness);
        Assert.Equal(0.99f, GameObject.Find("EnergyBarEmpty").GetComponent<Image>().fillAmount, 3);
    }

    [Fact]
    public void TheAxesMoveAndTurnThePlayerFasterWithMoreAwakenessAndTheCameraFollows()
    {
        Scenes.Load("level2");
        Transform camera = All<Camera>()[0].transform;
        // The camera must keep this offset from the player after both moves.
        Vector3 offset = camera.position - Player.transform.position;
        Program.Do("move 1 1 1");
        // At the starting awakeness the move covers 3 units along x and turns the player to face
        // 90 degrees.
        Assert.Equal(3, Player.transform.position.x, 1);
        Assert.Equal(0, Player.transform.position.z, 1);
        Assert.Equal(90, Player.transform.eulerAngles.y, 0);
        Controller.awakeness = 50;
        Program.Do("move 1 -1 1");
        // With awakeness at 50 the second move covers only 2 units along z, so speed falls with
        // awakeness.
        Assert.Equal(2, Player.transform.position.z, 1);
        Assert.Equal(0, (camera.position - Player.transform.position - offset).magnitude, 3);
    }

    [Fact]
    public void SpacePicksUpIntoTheInventoryAndAddsThePoints()
    {
        Scenes.Load("level2");
        Collectible[] colas = All<Collectible>().Where(c => c.type.displayName == "Cola").ToArray();
        Go(Player.transform, colas[0].transform.position.x, colas[0].transform.position.z);
        Assert.Equal("Press [SPACE] to pick up Cola", Prompt);
        Program.Do("press Space");
        Assert.StartsWith("1x Cola", Labels.Single());
        PickUp(colas[1]);
        // Two colas at 5 points each give the score of 10, and their label joins into one stacked
        // entry.
        Assert.StartsWith("2x Cola\n(<b>+10% Awakeness</b>", Labels.Single());
        Assert.Equal("Score: 10", Score);
        Assert.DoesNotContain(All<Collectible>(), c => c.type.displayName == "Cola");
    }

    [Fact]
    public void APickupBehindAWallIsNotOffered()
    {
        Scenes.Load("level2");
        // Both player spots are 1.05 units from the pickup at z 6.9 (5.85 below, 7.95 above), so
        // only the wall between them decides whether a prompt shows.
        Go(All<Collectible>()[0], 9, 6.9f);
        Go(Player.transform, 9, 5.85f);
        Assert.Equal("", Prompt);
        Go(Player.transform, 0, 0);
        Go(Player.transform, 9, 7.95f);
        Assert.StartsWith("Press [SPACE] to pick up", Prompt);
    }

    [Fact]
    public void ConsumingRaisesAwakenessUpTo100AndTakesThePointsBack()
    {
        Scenes.Load("level2");
        Controller.awakeness = 50;
        // With an empty inventory Shift must change nothing.
        Program.Do("press LeftShift");
        Assert.Equal(50, Controller.awakeness);
        foreach (Collectible c in All<Collectible>()) PickUp(c);
        Assert.Equal("Score: 25", Score);
        Program.Do("press LeftShift");
        // Consuming the Cola on Shift adds 10 awakeness (50 to 60) and removes its 5 points (25 to
        // 20).
        Assert.Equal(60, Controller.awakeness);
        Assert.Equal("Score: 20", Score);
        Program.Do("press LeftControl");
        // The item on Control adds 30 (60 to 90), leaving one Cola in the inventory.
        Assert.Equal(90, Controller.awakeness);
        Assert.Equal("1x Cola", Labels.Single().Split('\n')[0]);
        Controller.awakeness = 95;
        Program.Do("click Cola");
        // 95 plus the Cola's 10 is capped at 100, and giving back the last points brings the score
        // to 0.
        Assert.Equal(100, Controller.awakeness);
        Assert.Equal("Score: 0", Score);
        Assert.Empty(Labels);
    }

    [Fact]
    public void SpaceHidesAndLeavesAndMomCannotCatchAHiddenPlayer()
    {
        Scenes.Load("level2");
        Go(Player.transform, -4, 0);
        Assert.Equal("Press [SPACE] to hide in the wardrobe", Prompt);
        Program.Do("press Space");
        Program.Do("wait 1");
        // Hiding moves the player from -4 to the wardrobe's -5.5 on x within one second.
        Assert.Equal(0, (Player.transform.position - new Vector3(-5.5f, 0, 0)).magnitude, 2);
        Assert.Equal("Press [SPACE] to leave hideout", Prompt);
        // Mom standing on the hidden player's spot must not end the round; she is then sent far
        // away before the player leaves.
        Go(Mom, -5.5f, 0);
        Go(Mom, 12, 12);
        Assert.False(EndShows);
        Program.Do("press Space");
        Program.Do("wait 1");
        Assert.Equal(0, (Player.transform.position - new Vector3(-4, 0, 0)).magnitude, 2);
        Assert.Equal("Press [SPACE] to hide in the wardrobe", Prompt);
    }

    [Fact]
    public void TheCoffeeMachineCallsMomAndBrewsOneCoffee()
    {
        Scenes.Load("level2");
        Go(Player.transform, 0, 4);
        Assert.Equal("Press [SPACE] to use Coffee Machine", Prompt);
        Program.Do("press Space");
        Assert.True(GameObject.Find("CoffeeMachine").GetComponent<AudioSource>().isPlaying);
        // Using the machine plays its sound and sends Mom chasing toward the machine's spot at (0,
        // 0, 5).
        Assert.IsType<ChaseState>(Mom.state);
        Assert.Equal(0, (Mom.lastKnownPosition - new Vector3(0, 0, 5)).magnitude, 3);
        // Stopping Mom keeps her from reaching the player while the coffee brews.
        Mom.Stop();
        Program.Do("wait 9.9");
        Assert.DoesNotContain(All<Collectible>(), c => c.type.displayName == "Coffee");
        // The coffee appears after 10 seconds, not at 9.9, at z 4.65 in front of the machine.
        Program.Do("wait 0.1");
        Assert.Equal(4.65f, All<Collectible>().Single(c => c.type.displayName == "Coffee").transform.position.z, 3);
        Assert.Equal("Press [SPACE] to pick up Coffee", Prompt);
        Program.Do("press Space");
        // Once the coffee is taken the machine offers nothing, and a second Space brews no second
        // coffee, so the score of 10 comes from that one coffee.
        Assert.Equal("", Prompt);
        Program.Do("press Space");
        Assert.Equal("Score: 10", Score);
        Assert.DoesNotContain(All<Collectible>(), c => c.type.displayName == "Coffee");
    }

    [Fact]
    public void SpaceAtHomeWithPointsWinsTheRoundAndWithoutPointsDoesNothing()
    {
        Scenes.Load("level2");
        // At home with no points Space must show no prompt and end nothing.
        Program.Do("press Space");
        Assert.Equal("", Prompt);
        Assert.False(EndShows);
        PickUp(All<Collectible>().First(c => c.type.displayName == "Cola"));
        Go(Player.transform, 0, 0);
        // Home offers the Raid only once the score is above 0, here the 5 from one Cola.
        Assert.Equal("Press [SPACE] to start Raid with your Caffeine! (Score: 5)", Prompt);
        Program.Do("press Space");
        Assert.True(EndShows);
        Assert.Equal("You successfully start the Raid!\nScore: 5", Final);
    }

    [Fact]
    public void MomCatchingThePlayerEndsTheRoundForTheFirstReasonOnly()
    {
        Scenes.Load("level2");
        Go(Mom, 0.5f, 0);
        Assert.Equal("Mom caught you!", Final);
        Assert.True(EndShows);
        Assert.False(GameObject.Find("DefaultCanvas").GetComponent<Canvas>().enabled);
        Assert.True(GameObject.Find("GameOverSound").GetComponent<AudioSource>().isPlaying);
        Vector3 mom = Mom.transform.position;
        // After the catch, moves and waiting must change neither position, and a later end reason
        // must not overwrite the first message.
        Program.Do("move 1 1 1");
        Assert.Equal(0, Player.transform.position.x, 3);
        Assert.Equal(0, (Mom.transform.position - mom).magnitude, 3);
        Program.Do("wait 2");
        Assert.Equal("Mom caught you!", Final);
    }

    [Fact]
    public void AwakenessReachingZeroEndsTheRound()
    {
        Scenes.Load("level2");
        // Starting from 1, two seconds of drain reach zero and end the round.
        Controller.awakeness = 1;
        Program.Do("wait 2");
        Assert.Equal("You fell asleep.", Final);
        Assert.True(EndShows);
    }

    [Fact]
    public void MomSeeingThePlayerHideFindsTheHideout()
    {
        Scenes.Load("level2");
        Go(Mom, -5, 8);
        // Mom is sent from (-5, 8) toward (-5, 0, -20), so she walks past the wardrobe while the
        // player hides in her view.
        Mom.agent.SetDestination(new Vector3(-5, 0, -20));
        Go(Player.transform, -4, 0);
        Program.Do("press Space");
        Program.Do("wait 5");
        Assert.Equal("Mom found your hideout!", Final);
    }

    [Fact]
    public void MomPatrolsWaitsAndPatrolsAgainWithFootsteps()
    {
        Scenes.Load("level2");
        var states = new System.Collections.Generic.List<(string, float)>();
        for (int i = 0; i < 1500; i++)
        {
            // Records each change of Mom's state name with the time it began.
            if (states.Count == 0 || states[^1].Item1 != Mom.state.GetType().Name) states.Add((Mom.state.GetType().Name, Time.time));
            Engine.Frame();
        }
        // The search starts at index 1 to skip the first entry.
        int wait = states.FindIndex(1, s => s.Item1 == "WaitState");
        Assert.Equal(new[] { "PatrolState", "WaitState", "PatrolState" }, states.Skip(wait - 1).Take(3).Select(s => s.Item1));
        // The wait must last between 1 and 3.1 seconds.
        Assert.InRange(states[wait + 1].Item2 - states[wait].Item2, 1, 3.1f);
        // The stub never clears isPlaying, so this only shows that the footsteps were started at
        // some point.
        Assert.True(Mom.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void MomChasesWhatSheSeesSearchesThereAndGoesBackToPatrol()
    {
        Scenes.Load("level2");
        // A point 5 units straight ahead of Mom is one she must see.
        Vector3 seen = Mom.transform.position + Mom.transform.forward * 5;
        Go(Player.transform, seen.x, seen.z);
        Assert.IsType<ChaseState>(Mom.state);
        Go(Player.transform, -30, -30);
        Program.Do("wait 3");
        Assert.IsType<SearchState>(Mom.state);
        // Taken as the moment the search began; Patrol must come more than 5 seconds after it.
        float searching = Time.time - Mom.timeInState;
        for (int i = 0; i < 5000 && !(Mom.state is PatrolState); i++) Engine.Frame();
        Assert.IsType<PatrolState>(Mom.state);
        Assert.True(Time.time - searching > 5);
    }

    [Fact]
    public void TwoMomsSharingTheSearchStateEachWalkTheirOwnSearchFurther()
    {
        Scenes.Load("level2");
        Go(Player.transform, -30, -30);
        AiFsm a = Mom;
        AiFsm b = UnityEngine.Object.Instantiate(a.gameObject, null).GetComponent<AiFsm>();
        // Both Moms reach this search state object through their chase state, so it is shared.
        SearchState search = (SearchState)((ChaseState)a.chaseState).searchState;
        // With the wait, rotate and give-up weights at 0, the search is left only with its other
        // choices.
        search.weightWait = search.weightRotate = search.weightGiveUp = 0;
        // Forcing a chase to a waypoint makes a lose the far-away player and start searching
        // there; b joins at frame 1000 at another waypoint.
        a.forceChase = GameObject.Find("Waypoints").transform.GetChild(3);
        var probes = new System.Collections.Generic.List<float>();
        int beforeB = 0;
        for (int i = 0; i < 2000; i++)
        {
            if (i == 1000)
            {
                beforeB = probes.Count;
                b.forceChase = GameObject.Find("Waypoints").transform.GetChild(1);
            }
            Engine.Frame();
            float probe = (a.agent.destination - a.lastKnownPosition).magnitude;
            // Records each new distance between a's destination and her last known position while
            // she searches.
            if (a.state is SearchState && (probes.Count == 0 || probe != probes[^1])) probes.Add(probe);
        }
        Assert.IsType<SearchState>(b.state);
        Assert.True(probes.Count > beforeB);
        // The distances must never shrink, so b's search must not reset how far a's own search has
        // gone.
        Assert.Equal(probes.OrderBy(p => p), probes);
    }

    [Fact]
    public void MomSeesOnlyInsideHerFovAndRangeWithNothingBetween()
    {
        Scenes.Load("level2");
        Go(Mom, 10, 0);
        // One frame after being sent toward (-20, 0, 0) Mom heads along -x.
        Mom.agent.SetDestination(new Vector3(-20, 0, 0));
        Engine.Frame();
        Go(Player.transform, 4, 0);
        // The expected results say this spot, 6 units straight ahead, is hidden, while (4, 4),
        // about 7.2 units away, is seen, so something between must block it.
        Assert.False(Mom.CanSeePlayer());
        Go(Player.transform, 10, 5);
        // This spot lies 90 degrees to her side, outside her field of view.
        Assert.False(Mom.CanSeePlayer());
        Go(Player.transform, 0, 5);
        Assert.False(Mom.CanSeePlayer());
        Go(Player.transform, 4, 4);
        Assert.True(Mom.CanSeePlayer());
    }

    [Fact]
    public void WalkingIntoTheDoorPushesItAndItSqueaksAgainAtTheWall()
    {
        Scenes.Load("level2");
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        // The stub's AudioSource.Play prints "sound: " and the object's name, so the door's
        // squeaks are counted from console output.
        Console.SetOut(printed);
        Program.Do("move -1 1 1.8");
        Program.Do("wait 2.5");
        Console.SetOut(console);
        Assert.Equal(2, printed.ToString().Split('\n').Count(l => l == "sound: Door"));
        // The door must end pushed to z between -7.8 and -7.7.
        Assert.InRange(GameObject.Find("Door").transform.position.z, -7.8f, -7.7f);
    }

    [Fact]
    public void TheCameraRendersXRayTaggedShadersWithTheXRayShader()
    {
        Scenes.Load("level2");
        Camera camera = All<Camera>()[0];
        // The stub's SetReplacementShader keeps both the shader and the tag, so the level's setup
        // can be read back here.
        Assert.Equal("XRay", camera.replacementShader.name);
        Assert.Equal("XRay", camera.replacementTag);
    }
}
